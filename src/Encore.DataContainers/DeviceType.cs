namespace Encore.DataContainers
{
    /// <summary>
    /// The therapy device model (column DeviceID).
    /// </summary>
    public enum DeviceType
    {
        None = 0,
        Unknown = 1,
        UndefinedDevice = 2
    }
}
