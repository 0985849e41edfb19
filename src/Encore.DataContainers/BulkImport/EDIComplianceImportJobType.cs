namespace Encore.DataContainers.BulkImport
{
    /// <summary>
    /// Where a queued compliance import came from, stored as its number (EDIComplianceImportJobTypeID).
    /// </summary>
    public enum EDIComplianceImportJobType
    {
        na = 0,
        FileBased = 1,
        QueueBased = 2
    }
}
