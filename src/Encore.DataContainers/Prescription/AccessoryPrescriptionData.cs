namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A accessory prescription given to a patient.
    /// </summary>
    public class AccessoryPrescriptionData : PrescriptionData
    {
        public AccessoryPrescriptionData()
            : base(EquipmentType.Accessory)
        {
            InteractionType = InteractionTypes.AccessoryPrescription;
        }
    }
}
