/*
 * One resupply outreach of a patient: its eligibility date, outcome, who set it and when, contact
 * status, and two change flags.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SROutreach
    {
        public Guid OutreachGUID { get; set; }

        public int PatientID { get; set; }

        public int CompanyID { get; set; }

        public DateTime EligibilityDate { get; set; }

        public bool? IsActive { get; set; }

        public OutreachOutcome OutreachOutcome { get; set; }

        public OutreachOutcomeGenerator OutcomeGenerator { get; set; }

        public DateTime OutcomeDate { get; set; }

        public OutreachContactStatus? OutreachContactStatus { get; set; }

        /// <summary>
        /// IsNewOutreach and HasOutcomeChanged are plain flags; nothing in this type sets them.
        /// </summary>
        public bool IsNewOutreach { get; set; }

        public bool HasOutcomeChanged { get; set; }
    }
}
