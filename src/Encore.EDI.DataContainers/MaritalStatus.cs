namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// Marital status values; None (0) is unset, distinct from Unknown (5).
    /// </summary>
    public enum MaritalStatus
    {
        None = 0,
        Single = 1,
        Married = 2,
        Divorced = 3,
        Widowed = 4,
        Unknown = 5
    }
}
