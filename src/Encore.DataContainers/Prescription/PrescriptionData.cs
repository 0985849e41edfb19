using Encore.DataContainers.Communications;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A prescription interaction: the equipment prescribed, who prescribed it and its replacement reminder.
    /// </summary>
    public class PrescriptionData : InteractionData
    {
        public PrescriptionData(EquipmentType equipmentType)
        {
            Equipment = new EquipmentData(equipmentType);
            Reminder = new Reminder();
        }

        /// <summary>
        /// The prescription's id (column PrescriptionID).
        /// </summary>
        public int ID { get; set; }

        public string Comments { get; set; }

        public int PrescribedByPersonID { get; set; }

        public EquipmentData Equipment { get; set; }

        public Reminder Reminder { get; set; }
    }
}
