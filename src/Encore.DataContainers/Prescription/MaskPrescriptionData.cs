namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A mask prescription given to a patient.
    /// </summary>
    public class MaskPrescriptionData : InteractionData
    {
        public MaskPrescriptionData()
        {
            InteractionType = InteractionTypes.MaskPrescription;
        }
    }
}
