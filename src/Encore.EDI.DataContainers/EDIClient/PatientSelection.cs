using System;

namespace Encore.EDI.DataContainers.EDIClient
{
    /// <summary>
    /// One row for choosing a patient: the patient's names, facility patient id, active flag, GUID
    /// and numeric id. It also carries the office name and the clinician's names and title as plain
    /// text, not as ids.
    /// </summary>
    public class PatientSelection
    {
        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }

        public string PatientMiddleName { get; set; }

        public string FacilityPatientID { get; set; }

        public bool PatientActive { get; set; }

        public Guid PatientGUID { get; set; }

        public int PatientID { get; set; }

        public string OfficeName { get; set; }

        public string ClinicianFirstName { get; set; }

        public string ClinicianLastName { get; set; }

        public string ClinicianTitle { get; set; }
    }
}
