namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// Gender values; None (0) is the unset default.
    /// </summary>
    public enum Gender
    {
        None = 0,
        Male = 1,
        Female = 2
    }
}
