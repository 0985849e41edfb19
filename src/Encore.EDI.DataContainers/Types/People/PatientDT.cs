/*
 * A flat patient record. It holds identity under both an int PatientID and a string EntityId,
 * demographics, and address and phones as strings. It also holds Guid references (ClinicianGUID
 * and the EPGUID properties), two insurance blocks of identical shape, and an open-ended settings
 * list. Its DateTime fields are not nullable, so an unset date reads as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.EDI.DataContainers.Types.People
{
    /// <summary>
    /// A patient as exchanged through EDI.
    /// </summary>
    public class PatientDT
    {
        /// <summary>
        /// Kept as text beside the int PatientID; nothing here relates the two.
        /// </summary>
        public string FaclityPatientID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public int PatientID { get; set; }

        public string EntityId { get; set; }

        public string Title { get; set; }

        public string Suffix { get; set; }

        public Gender PatientGender { get; set; }

        public DateTime BirthDate { get; set; }

        public MaritalStatus PatientMaritalStatus { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime LastUpdate { get; set; }

        public Guid OfficeGUID { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Fax { get; set; }

        public string Country { get; set; }

        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string AlternatePhone { get; set; }

        public string EMail { get; set; }

        public string Comments { get; set; }

        public string PatientGovIssuedID { get; set; }

        public string BestTimeToContact { get; set; }

        /// <summary>
        /// A plain int with no range check; nothing here limits it to 0 through 23.
        /// </summary>
        public int StartOfDayHour { get; set; }

        public bool PatientActive { get; set; }

        public Guid SleepLabEPGUID { get; set; }

        public Guid ClinicianGUID { get; set; }

        public Guid ReferringPhysicianEPGUID { get; set; }

        public Guid PCPEPGUID { get; set; }

        public string FirstNamePronunciation { get; set; }

        public string LastNamePronunciation { get; set; }

        /// <summary>
        /// The primary and secondary insurance blocks have identical fields, each ending in the
        /// provider's Guid.
        /// </summary>
        public string PrimaryInsurancePolicyHolderIDNumber { get; set; }

        public string PrimaryInsuranceGroupNumber { get; set; }

        public string PrimaryInsurancePolicyHolderName { get; set; }

        public string PrimaryInsuranceRelationshipToPolicyHolder { get; set; }

        public Guid PrimaryInsuranceInsuranceProviderEPGUID { get; set; }

        public string SecondaryInsurancePolicyHolderIDNumber { get; set; }

        public string SecondaryInsuranceGroupNumber { get; set; }

        public string SecondaryInsurancePolicyHolderName { get; set; }

        public string SecondaryInsuranceRelationshipToPolicyHolder { get; set; }

        public Guid SecondaryInsuranceInsuranceProviderEPGUID { get; set; }

        /// <summary>
        /// Typed by the TimeZones type from Encore.DataContainers rather than by a zone id string.
        /// </summary>
        public TimeZones TimeZoneID { get; set; }

        /// <summary>
        /// Raw bytes, null until set; no format is fixed here.
        /// </summary>
        public byte[] Photo { get; set; }

        public PreferredContactMethods PreferredContactMethod { get; set; }

        public int LowSaturationThreshold { get; set; }

        /// <summary>
        /// Each PatientDTSetting pairs an int definition id with an untyped value; the list is null
        /// until assigned.
        /// </summary>
        public IList<PatientDTSetting> PatientSettings { get; set; }
    }
}
