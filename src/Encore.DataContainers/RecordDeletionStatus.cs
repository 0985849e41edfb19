/*
 * Marks whether a record is deleted, with values fixed at 0 and 1.
 */
namespace Encore.DataContainers
{
    public enum RecordDeletionStatus
    {
        NotDeleted = 0,
        Deleted = 1
    }
}
