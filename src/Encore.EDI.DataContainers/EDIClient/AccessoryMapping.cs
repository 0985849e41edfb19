/*
 * Links an accessory's equipment type and description to its external id and equipment GUID.
 */
using System;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class AccessoryMapping
    {
        public EquipmentType EquipmentType { get; set; }

        public string AccessoryDescription { get; set; }

        public string ExternalID { get; set; }

        public Guid EquipmentGUID { get; set; }
    }
}
