namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// What a company search matched on.
    /// </summary>
    public enum CompanySearchCategory
    {
        None = 0,
        CompanyName = 1,
        OfficeName = 2,
        Address = 3,
        City = 4,
        State = 5,
        PostalCode = 6,
        Phone = 7
    }
}
