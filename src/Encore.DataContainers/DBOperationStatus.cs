/*
 * Outcome of a database operation; Failure is 0, so it is the default.
 */
namespace Encore.DataContainers
{
    public enum DBOperationStatus
    {
        Failure,
        Success,
        ConstraintViolation
    }
}
