namespace Encore.DataContainers
{
    /// <summary>
    /// The company-maintained lists (column ListTypeID).
    /// </summary>
    public enum ListTypes
    {
        DeviceType = 1,
        ContactType = 2,
        ContactReason = 3
    }
}
