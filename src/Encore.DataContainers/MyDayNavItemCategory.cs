namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a MyDay item (column TypeID).
    /// </summary>
    public enum MyDayNavItemCategory
    {
        Informational = 1,
        RemindPatients = 2,
        Other = 3
    }
}
