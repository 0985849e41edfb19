namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// Where a job set's data comes from, stored as its number (EDIDataSourceTypeID).
    /// </summary>
    public enum EDIDataSourceType
    {
        na = 0,
        FileBased = 1,
        QueueBased = 2
    }
}
