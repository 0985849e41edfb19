/*
 * EquipmentListItem's fields plus the item's Guid, external id and serialization version. The type
 * stays a plain int id, not Equipment's EquipmentType.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Prescription
{
    public class EquipmentListItem2
    {
        public Guid EquipmentGUID { get; set; }

        public string Description { get; set; }

        public int EquipmentTypeId { get; set; }

        public string ExternalID { get; set; }

        public bool Deleted { get; set; }

        public EncoreListItemSerializationVersion SerializationVersion { get; set; }
    }
}
