namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// The kind of a prescription (column PrescriptionTypeID).
    /// </summary>
    public enum PrescriptionTypes
    {
        Device = 1,
        Humidifier = 2,
        Mask = 3,
        Accessory = 4
    }
}
