/*
 * One outreach of a patient joined with the patient's identity, phone, office and insurance
 * columns, plus the outreach's eligibility date, active flag, outcome, who set it and when,
 * contact status and a voice phone; SRPatientOutreachWithDetails extends it.
 */
using System;

namespace Encore.DataContainers.SR
{
    /// <summary>
    /// One outreach of a patient, with the patient columns the outreach reads return.
    /// </summary>
    public class SRPatientOutreach
    {
        public Guid PatientOutreachGUID { get; set; }

        public int PatientID { get; set; }

        public Guid PatientGUID { get; set; }

        public string PatientUUID { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientLastName { get; set; }

        public DateTime BirthDate { get; set; }

        public string HomePhone { get; set; }

        public string OfficeName { get; set; }

        public string PrimaryInsuranceProviderName { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public DateTime EligibilityDate { get; set; }

        public bool IsActive { get; set; }

        public OutreachOutcome OutreachOutcome { get; set; }

        /// <summary>
        /// OutcomeGenerator and OutcomeDate are nullable here, unlike in SROutreach, so both can be
        /// absent; IsActive, nullable in SROutreach, is a plain bool here.
        /// </summary>
        public OutreachOutcomeGenerator? OutcomeGenerator { get; set; }

        public DateTime? OutcomeDate { get; set; }

        public OutreachContactStatus? OutreachContactStatus { get; set; }

        public string VoicePhone { get; set; }
    }
}
