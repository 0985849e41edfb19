namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A humidifier prescription given to a patient.
    /// </summary>
    public class HumidifierPrescriptionData : PrescriptionData
    {
        public HumidifierPrescriptionData()
            : base(EquipmentType.Humidifier)
        {
            InteractionType = InteractionTypes.HumidifierPrescription;
        }
    }
}
