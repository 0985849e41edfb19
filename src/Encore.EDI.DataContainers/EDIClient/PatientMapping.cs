/*
 * Links a patient's names, active flag and facility patient id to the patient's GUID and numeric
 * id. It also holds the GUIDs of the patient's clinician and facility.
 */
using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    public class PatientMapping
    {
        public Guid ClinicianGUID { get; set; }

        public Guid FacilityGUID { get; set; }

        public string FacilityPatientID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public bool PatientActive { get; set; }

        public Guid PatientGUID { get; set; }

        public int PatientID { get; set; }
    }
}
