namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// The state of one EDI entity job. The database stores its own codes (BulkImportDataAccess converts).
    /// </summary>
    public enum EDIJobStatus
    {
        NotImported,
        Importing,
        PendingCompliance,
        ReceivedCompliance,
        InstructionsDownloaded,
        ImportError,
        ImportComplete,
        ImportAborted,
        ManuallyCleared,
        ManuallyCleanedUp,
        ImportCompleteWarnings
    }
}
