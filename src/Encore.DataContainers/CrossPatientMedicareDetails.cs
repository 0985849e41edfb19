/*
 * Carries one patient's row of a cross-patient report: name and ids, setup date, insurance plans,
 * clinicians, sleep lab, therapy, mask and humidifier prescriptions, active status, last
 * interaction, best 30-day compliance and CMS notification dates. Every member is a plain settable
 * property with no logic or checks. The dates are non-nullable DateTime values, so an unset date
 * reads as DateTime.MinValue and cannot be told apart from that value.
 */
using System;

namespace Encore.DataContainers
{
    public class CrossPatientMedicareDetails
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string PatientID { get; set; }

        public DateTime SetupDate { get; set; }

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

        public DateTime TherapyRxDate { get; set; }

        public string Mask { get; set; }

        public DateTime MaskRxDate { get; set; }

        public string Humidifier { get; set; }

        public DateTime HumidifierRxDate { get; set; }

        public bool Active { get; set; }

        public InteractionTypes LastInteractionType { get; set; }

        public DateTime LastInteractionDate { get; set; }

        /// <summary>
        /// Start of the best 30-day window, and its compliance as a plain double with no range
        /// enforced.
        /// </summary>
        public DateTime Best30DaysStart { get; set; }

        public double Best30DaysCompliancePercentage { get; set; }

        /// <summary>
        /// When the CMS notification was created and deleted; each reads DateTime.MinValue if never
        /// set.
        /// </summary>
        public DateTime CmsNotificationCreatedDate { get; set; }

        public DateTime CmsNotificationDeletedDate { get; set; }
    }
}
