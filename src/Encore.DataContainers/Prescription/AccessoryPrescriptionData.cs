namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A accessory prescription given to a patient.
    /// </summary>
    public class AccessoryPrescriptionData : InteractionData
    {
        public AccessoryPrescriptionData()
        {
            InteractionType = InteractionTypes.AccessoryPrescription;
        }
    }
}
