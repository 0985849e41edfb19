namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// The state of a device prescription (column PrescriptionStateID).
    /// </summary>
    public enum PrescriptionState
    {
    }
}
