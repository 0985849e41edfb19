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
    }
}
