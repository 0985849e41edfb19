/*
 * Carries one patient's full demographics row for a report: name and ids, birth and setup dates,
 * address and contact numbers, insurance, clinicians, sleep lab, therapy, mask and humidifier
 * prescriptions, status, compliance data span and last interaction. Every member is a plain
 * settable property with no logic or checks.
 */
using System;

namespace Encore.DataContainers
{
    public class FullDemographicsDetails
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string PatientID { get; set; }

        /// <summary>
        /// Dates are non-nullable, so an unset one reads as DateTime.MinValue, and callers cannot
        /// tell a missing date from that value.
        /// </summary>
        public DateTime DateOfBirth { get; set; }

        public DateTime SetupDate { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Country is free text here, not the Country enum.
        /// </summary>
        public string Country { get; set; }

        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string AlternatePhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string BestContactTime { get; set; }

        public string PatientReference { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string PrimaryInsurancePlan { get; set; }

        public string SecondaryInsuranceProvider { get; set; }

        public string SecondaryInsurancePlan { get; set; }

        public string DMEOffice { get; set; }

        public string DMEClinicianFirstName { get; set; }

        public string DMEClinicianLastName { get; set; }

        public string DMEClinicianTitle { get; set; }

        public string PCPFirstName { get; set; }

        public string PCPLastName { get; set; }

        public string PCPTitle { get; set; }

        public string SleepPhysicianFirstName { get; set; }

        public string SleepPhysicianLastName { get; set; }

        public string SleepPhysicianTitle { get; set; }

        public string SleepLabName { get; set; }

        public string TherapyMode { get; set; }

        public string TherapyDevice { get; set; }

        public DateTime TherapyRxDate { get; set; }

        public string Mask { get; set; }

        public DateTime MaskRxDate { get; set; }

        public string Humidifier { get; set; }

        public DateTime HumidifierRxDate { get; set; }

        /// <summary>
        /// Active is a bool, and false is also the unset default.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Start and end of the span of compliance data; nothing checks that the start comes before
        /// the end.
        /// </summary>
        public DateTime ComplianceDataStart { get; set; }

        public DateTime ComplianceDataEnd { get; set; }

        /// <summary>
        /// Type and date of the patient's latest interaction.
        /// </summary>
        public InteractionTypes LastInteractionType { get; set; }

        public DateTime LastInteractionDate { get; set; }
    }
}
