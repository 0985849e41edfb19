/*
 * Holds one patient list row: who the patient is, their company, office, referring physician,
 * clinician and sleep lab, along with device mode, pressure settings, mask and job status. Names
 * are split into first, last and title, or middle, and are left for the display to join. The setup
 * date and the usage date are nullable, so a missing date stays null and does not become
 * DateTime.MinValue.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One row of a patient list: the patient, who treats them, and their device settings.
    /// </summary>
    public class PatientUsage
    {
        public int PatientID { get; set; }

        public Guid PatientGuid { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string FacilityPatientID { get; set; }

        public string CompanyName { get; set; }

        public string OfficeName { get; set; }

        public string ReferringPhysicianFirstName { get; set; }

        public string ReferringPhysicianLastName { get; set; }

        public string ReferringPhysicianTitle { get; set; }

        public string ClinicianFirstName { get; set; }

        public string ClinicianLastName { get; set; }

        public string ClinicianTitle { get; set; }

        public string SleepLab { get; set; }

        public string DeviceMode { get; set; }

        public DateTime? UsageAsOfDate { get; set; }

        public DateTime? SetupDate { get; set; }

        /// <summary>
        /// Pressures here are float, while PatientSearchResults holds its pressures as decimal.
        /// </summary>
        public float MinPressure { get; set; }

        public float MaxPressure { get; set; }

        public string Mask { get; set; }

        /// <summary>
        /// A plain int; no enum is applied to it here.
        /// </summary>
        public int JobStatus { get; set; }
    }
}
