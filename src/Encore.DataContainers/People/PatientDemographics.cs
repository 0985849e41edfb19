/*
 * Holds a patient's details as plain values, with no nested objects. Alongside their own address,
 * phones, email, gender, marital status, contact preference and setup data, it also carries the
 * clinician, primary care physician, sleep doctor and sleep lab. For each of those it keeps the
 * name, id and contact fields directly, so one record is enough to show or edit a full
 * demographics page. Related people are linked only by int ids, which are 0 when unset, and there
 * are no object references.
 */
using System;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A patient's details with those of their physicians, clinician and sleep lab, as flat values.
    /// </summary>
    public class PatientDemographics
    {
        public bool Active { get; set; }

        public string Address { get; set; }

        public string Address2 { get; set; }

        public string AlternatePhone { get; set; }

        /// <summary>
        /// Nullable, so an unknown birth date stays null and does not become DateTime.MinValue.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        public string City { get; set; }

        public string ClinicianFirstName { get; set; }

        public int ClinicianID { get; set; }

        public string ClinicianLastName { get; set; }

        public string ClinicianTitle { get; set; }

        public string Comments { get; set; }

        public string Country { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string Email { get; set; }

        public string FacilityPatientID { get; set; }

        public string Fax { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// Uses GenderType, the same type PersonData uses.
        /// </summary>
        public GenderType Gender { get; set; }

        public string GroupNumber { get; set; }

        public string HomePhone { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// LsValue is a plain int, and nothing in this class sets it or reads it.
        /// </summary>
        public int LsValue { get; set; }

        /// <summary>
        /// Uses MaritalStatusType, where 4 means Separated, not the MaritalStatus enum.
        /// </summary>
        public MaritalStatusType MaritalStatus { get; set; }

        public string MiddleName { get; set; }

        public bool NoAutomatedCalls { get; set; }

        public int PatientID { get; set; }

        /// <summary>
        /// Typed as object, so the photo can be any value. The caller must know what type to cast
        /// it to.
        /// </summary>
        public object PatientPhoto { get; set; }

        public string PatientSsnRef { get; set; }

        public string PcpFirstName { get; set; }

        /// <summary>
        /// The primary care physician is held only by id and flat name and contact fields, like the
        /// sleep doctor further down.
        /// </summary>
        public int PcpID { get; set; }

        public string PcpLastName { get; set; }

        public string PcpPhone { get; set; }

        public string PcpTitle { get; set; }

        public string PostalCode { get; set; }

        public PreferredContactMethods PreferredContactMethod { get; set; }

        /// <summary>
        /// Nullable, so a patient who has not been set up holds null here.
        /// </summary>
        public DateTime? SetupDate { get; set; }

        public string SleepDoctorAddress1 { get; set; }

        public string SleepDoctorAddress2 { get; set; }

        public string SleepDoctorCity { get; set; }

        public string SleepDoctorEmail { get; set; }

        public string SleepDoctorFax { get; set; }

        public string SleepDoctorFirstName { get; set; }

        public string SleepDoctorGroupPractice { get; set; }

        public int SleepDoctorID { get; set; }

        public string SleepDoctorLastName { get; set; }

        public string SleepDoctorPhone { get; set; }

        public string SleepDoctorPostal { get; set; }

        public string SleepDoctorState { get; set; }

        public string SleepDoctorTitle { get; set; }

        public string SleepLab { get; set; }

        public int SleepLabID { get; set; }

        /// <summary>
        /// A plain int; nothing here checks that it is a valid hour.
        /// </summary>
        public int StartOfDayHour { get; set; }

        public string State { get; set; }

        public string WorkPhone { get; set; }
    }
}
