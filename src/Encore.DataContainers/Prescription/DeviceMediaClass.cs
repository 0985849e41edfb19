namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// The media class of a device (column DeviceMediaClassID).
    /// </summary>
    public enum DeviceMediaClass
    {
        NotAssigned = 0
    }
}
