namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// The state of an EDI job set. The database stores its own codes (BulkImportDataAccess converts).
    /// </summary>
    public enum EDIJobSetStatus
    {
        NotImported,
        Importing,
        Importing_NOT_USED_BYJAVA,
        PendingCompliance,
        ReceivedCompliance,
        InstructionsDownloaded,
        Error,
        ImportComplete,
        ImportAborted,
        ImportCompleteWarnings
    }
}
