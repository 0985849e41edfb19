using System;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A piece of equipment of a company's list (mask, humidifier, accessory).
    /// </summary>
    public class EquipmentData
    {
        public EquipmentData(EquipmentType equipmentType)
        {
            EquipmentType = equipmentType;
        }

        public EquipmentType EquipmentType { get; set; }

        public int ID { get; set; }

        public Guid EquipmentGuid { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The equipment type, under the name the device data access uses.
        /// </summary>
        public EquipmentType Type
        {
            get { return EquipmentType; }
            set { EquipmentType = value; }
        }

        public string ExternalId { get; set; }

        public string SerialNumber { get; set; }

        public int SortOrder { get; set; }

        public bool Deleted { get; set; }
    }
}
