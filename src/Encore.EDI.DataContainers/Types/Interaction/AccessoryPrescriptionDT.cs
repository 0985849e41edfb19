/*
 * An accessory prescription interaction: description, equipment type, comments, prescriber GUID,
 * serial or lot number and equipment GUID.
 */
using System;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class AccessoryPrescriptionDT : InteractionBaseDT
    {
        public string Description { get; set; }

        /// <summary>
        /// Named EquipmentType2 but holds the EquipmentType enum from Encore.DataContainers.
        /// </summary>
        public EquipmentType EquipmentType2 { get; set; }

        public string Comments { get; set; }

        public Guid PrescribedBy { get; set; }

        public string SerialNumber_LotNumber { get; set; }

        public Guid EquipmentGUID { get; set; }
    }
}
