using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A patient's usage compliance over the compliance date range.
    /// </summary>
    public class PatientCompliance
    {
        public int DateRangeInclusive { get; set; }

        public int TotalHoursUsed { get; set; }

        public double AverageHoursUsed { get; set; }

        public int CompliancePercentage { get; set; }

        public DateTime UsageAsOfDate { get; set; }
    }
}
