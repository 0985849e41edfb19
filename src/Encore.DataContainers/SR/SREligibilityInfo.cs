/*
 * A patient's resupply eligibility within a company: three dates, a do-not-call flag, two phone
 * numbers and a mask GUID.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SREligibilityInfo
    {
        public int CompanyID { get; set; }

        public int PatientID { get; set; }

        /// <summary>
        /// The three dates are nullable, so any of them can be absent.
        /// </summary>
        public DateTime? LastResupplyDate { get; set; }

        public DateTime? NextEligibleDate { get; set; }

        public DateTime? EligibilityDate { get; set; }

        public bool DoNotCall { get; set; }

        public string HomePhone { get; set; }

        public string AlternatePhone { get; set; }

        public Guid MaskGUID { get; set; }
    }
}
