using System;

namespace Encore.EDI.DataContainers.Import
{
    /// <summary>
    /// An entity job that imports a patient, with the patient's name and mapping.
    /// </summary>
    public class EDIPatientJob : EDIJob
    {
        public string FacilityPatientId { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public DateTime LastUpdate { get; set; }

        public Guid EAGuid { get; set; }
    }
}
