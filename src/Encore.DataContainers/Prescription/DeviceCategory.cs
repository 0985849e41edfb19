namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A device's category, stored by its name.
    /// </summary>
    public enum DeviceCategory
    {
    }
}
