/*
 * A patient's resupply picture in one row: identity, phones, office and insurance, setup date,
 * do-not-call flag, current mask and its issue date, eligibility dates, the upcoming contact date
 * and the outreach contact status.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRPatientNeedInfo
    {
        public int PatientID { get; set; }

        public Guid PatientGUID { get; set; }

        public string PatientUUID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientLastName { get; set; }

        public DateTime BirthDate { get; set; }

        public string HomePhone { get; set; }

        public string AlternatePhone { get; set; }

        public string OfficeName { get; set; }

        public string PrimaryInsuranceProviderName { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public int InsuranceProviderID { get; set; }

        public DateTime SetupDate { get; set; }

        public bool DoNotCall { get; set; }

        public string Mask { get; set; }

        public DateTime MaskIssuedOn { get; set; }

        /// <summary>
        /// Unlike SREligibilityInfo, these dates are non-nullable, so a missing date shows as
        /// DateTime.MinValue by default.
        /// </summary>
        public DateTime EligibilityDate { get; set; }

        public DateTime NextEligibleDate { get; set; }

        public DateTime UpcomingContactDate { get; set; }

        public OutreachContactStatus? OutreachContactStatus { get; set; }
    }
}
