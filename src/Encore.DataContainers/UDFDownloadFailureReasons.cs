namespace Encore.DataContainers
{
    /// <summary>
    /// Why a UDF download failed (column UDFDownloadFailureReasonID).
    /// </summary>
    public enum UDFDownloadFailureReasons
    {
        Unknown = 0
    }
}
