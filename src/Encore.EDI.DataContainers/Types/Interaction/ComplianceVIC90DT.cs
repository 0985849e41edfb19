/*
 * A VIC90 compliance interaction: compliant and usage day counts over a start–end range, an
 * optional best-30 window, average therapy hours per day, pass flags and who provided and recorded
 * it.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ComplianceVIC90DT : InteractionBaseDT
    {
        /// <summary>
        /// Day counts are nullable bytes, so they may be absent or 0 to 255.
        /// </summary>
        public byte? CompliantDays { get; set; }

        public byte? DaysWithUsage { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime? Best30StartDate { get; set; }

        public DateTime? Best30EndDate { get; set; }

        public byte? Best30CompliantDays { get; set; }

        public double AverageTherapyHoursPerDay { get; set; }

        public bool AverageCode { get; set; }

        public bool RangeAchieved { get; set; }

        public string ProvidedBy { get; set; }

        public string RecordedBy { get; set; }

        public string VIC90Code { get; set; }
    }
}
