namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A device prescription given to a patient.
    /// </summary>
    public class DeviceRxData : InteractionData
    {
        public DeviceRxData()
        {
            InteractionType = InteractionTypes.Prescription;
        }

        public PrescriptionTypes PrescriptionType { get; set; }

        public bool IsValid { get; set; }
    }
}
