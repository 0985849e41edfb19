/*
 * Links a facility's name to its GUID, numeric id and external id.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class FacilityMapping
    {
        public string Name { get; set; }

        public Guid FacilityGUID { get; set; }

        public int FacilityID { get; set; }

        public string ExternalID { get; set; }
    }
}
