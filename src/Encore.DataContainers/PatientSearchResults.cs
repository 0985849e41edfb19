/*
 * Holds one patient row returned by a patient search. The row flattens the patient's contact
 * details, clinician, primary care physician, sleep physician, office, company, device, mask,
 * insurance, usage and compliance into a single flat record, so it can be listed without loading
 * any related objects. The dates here are not nullable, so a row with no date holds
 * DateTime.MinValue. The names come as separate first, middle and last strings. Several ids come
 * in different forms: PatientGUID is a string, while CompanyGUID is a Guid.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One row of a patient search.
    /// </summary>
    public class PatientSearchResults
    {
        public bool Active { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string AlternatePhone { get; set; }

        public string BestTimeToContact { get; set; }

        public DateTime BirthDate { get; set; }

        public string City { get; set; }

        public string ClinicianFirstName { get; set; }

        public string ClinicianLastName { get; set; }

        public string ClinicianMiddleName { get; set; }

        public string CompanyName { get; set; }

        public string Country { get; set; }

        public string Device { get; set; }

        public string DeviceMode { get; set; }

        public string EMail { get; set; }

        public string FacilityPatientID { get; set; }

        public string Gender { get; set; }

        public bool HasModem { get; set; }

        public string HomePhone { get; set; }

        public string InsurancePlan { get; set; }

        public string InsuranceProvider { get; set; }

        public string Mask { get; set; }

        public string Office { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientReference { get; set; }

        public string PCPFirstName { get; set; }

        public string PCPLastName { get; set; }

        public string PCPMiddleName { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// The pressures are decimals here. PatientUsage stores its pressures as float.
        /// </summary>
        public decimal PressureMin { get; set; }

        public decimal PressureMax { get; set; }

        public DateTime SetupDate { get; set; }

        public string SleepLab { get; set; }

        public string SleepPhysicianFirstName { get; set; }

        public string SleepPhysicianLastName { get; set; }

        public string SleepPhysicianMiddleName { get; set; }

        public string State { get; set; }

        /// <summary>
        /// This is the only nullable number here, so a missing EDI job status stays null and does
        /// not become 0.
        /// </summary>
        public int? EdiJobStatusID { get; set; }

        public string WorkPhone { get; set; }

        public int PatientID { get; set; }

        public string PatientGUID { get; set; }

        public int CompanyID { get; set; }

        public Guid CompanyGUID { get; set; }

        /// <summary>
        /// A byte, so it holds only 0 to 255; nothing here limits it to a 0–100 percentage.
        /// </summary>
        public byte UsagePercentage { get; set; }

        public byte UsageDays { get; set; }

        public DateTime UsageAsOfDate { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string EncoreID { get; set; }

        public bool SleepMapperLinked { get; set; }

        /// <summary>
        /// Compliance is text with its own date beside it. That date is DateTime.MinValue when it
        /// is unset.
        /// </summary>
        public string CMSCompliance { get; set; }

        public DateTime CMSComplianceDate { get; set; }
    }
}
