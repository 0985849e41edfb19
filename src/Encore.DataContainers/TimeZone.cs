namespace Encore.DataContainers
{
    /// <summary>
    /// A time zone by its TimeZoneID.
    /// </summary>
    public enum TimeZone
    {
        None = 0
    }
}
