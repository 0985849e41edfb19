namespace Encore.DataContainers
{
    /// <summary>
    /// How a download reached the server, as stored in DownloadSourceID.
    /// </summary>
    public enum DalTransportTypes
    {
        Unknown = 0,
        USB = 1,
        Modem = 2,
        Network = 3,
        ManualImport = 4,
        Hosting = 5
    }
}
