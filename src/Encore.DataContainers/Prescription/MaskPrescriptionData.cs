namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A mask prescription given to a patient.
    /// </summary>
    public class MaskPrescriptionData : PrescriptionData
    {
        public MaskPrescriptionData()
            : base(EquipmentType.Mask)
        {
            InteractionType = InteractionTypes.MaskPrescription;
        }
    }
}
