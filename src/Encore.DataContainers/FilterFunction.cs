namespace Encore.DataContainers
{
    /// <summary>
    /// How a date filter value compares.
    /// </summary>
    public enum FilterFunction
    {
        Equal,
        Before,
        After
    }
}
