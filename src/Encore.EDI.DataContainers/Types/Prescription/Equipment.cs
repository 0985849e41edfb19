/*
 * One equipment item: its EquipmentType, description, external id, Guid and a Deleted flag.
 */
using System;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.Types.Prescription
{
    public class Equipment
    {
        public EquipmentType EquipmentType { get; set; }

        public string Description { get; set; }

        public bool Deleted { get; set; }

        public string ExternalID { get; set; }

        public Guid EquipmentGUID { get; set; }
    }
}
