/*
 * One equipment item of a company for resupply, keyed by both an integer id and a GUID and typed
 * by EquipmentType.
 */
using System;
using Encore.DataContainers;

namespace Encore.DataContainers.SR
{
    public class SREquipment
    {
        public int EquipmentID { get; set; }

        public Guid EquipmentGuid { get; set; }

        public string Description { get; set; }

        public bool IsObtedex { get; set; }

        public int CompanyID { get; set; }

        public EquipmentType EquipmentType { get; set; }
    }
}
