namespace RI.Encore.Web.Containers.ServiceAppMgmt
{
    /// <summary>
    /// A catalogued web service's type, stored as its number (WebServiceTypeID).
    /// </summary>
    public enum EncoreWebServiceCatalogTypes
    {
    }
}
