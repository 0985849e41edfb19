namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A humidifier prescription given to a patient.
    /// </summary>
    public class HumidifierPrescriptionData : InteractionData
    {
        public HumidifierPrescriptionData()
        {
            InteractionType = InteractionTypes.HumidifierPrescription;
        }
    }
}
