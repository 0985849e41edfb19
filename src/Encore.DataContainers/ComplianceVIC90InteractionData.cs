using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A 90-day compliance verification code (VIC90) with the figures behind it.
    /// </summary>
    public class ComplianceVIC90InteractionData : InteractionData
    {
        public string VIC90Code { get; set; }

        public string ProvidedBy { get; set; }

        public string RecordedBy { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public byte? CompliantDaysIn90DayPeriod { get; set; }

        public byte? DaysWithUsageIn90DayPeriod { get; set; }

        public DateTime? Best30StartDate { get; set; }

        public DateTime? Best30EndDate { get; set; }

        public byte? CompliantDaysIn30DayPeriod { get; set; }

        public double AverageTherapyHoursPerDay { get; set; }

        public bool AverageCode { get; set; }

        public bool NinetyDayRangeAchieved { get; set; }

        /// <summary>
        /// Whether the therapy data behind the interaction has been fully processed.
        /// </summary>
        public bool ComplianceDataComplete { get; set; }
    }
}
