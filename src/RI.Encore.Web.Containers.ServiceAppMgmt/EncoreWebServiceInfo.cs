namespace RI.Encore.Web.Containers.ServiceAppMgmt
{
    /// <summary>
    /// One web service of the catalogue: its id, type, name, version and location.
    /// </summary>
    public class EncoreWebServiceInfo
    {
        public EncoreWebServiceInfo(int id, EncoreWebServiceCatalogTypes type, string name, string version, string url)
        {
            ID = id;
            Type = type;
            Name = name;
            Version = version;
            Url = url;
        }

        public int ID { get; private set; }

        public EncoreWebServiceCatalogTypes Type { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public string Url { get; private set; }
    }
}
