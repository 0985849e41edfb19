/*
 * Holds the per-day figures that GetAggregateDataForDay produces: two event rates derived from
 * connect time, with the rest copied unchanged from SummarizedDay.
 */
namespace Zentevik.Obtedex.TherapySummarization.Main
{
    /// <summary>
    /// The figures of one therapy day that are stored per day for reports.
    /// </summary>
    public class TherapyDayAggregate
    {
        /// <summary>
        /// Apnea plus hypopnea events per connect hour: 12 events over 7200 seconds give 6.0, and
        /// the rate is 0 when connect time is not positive.
        /// </summary>
        public double AHI { get; set; }

        public float LargeLeakSeconds { get; set; }

        public double ClearAirwayApnea { get; set; }

        public float PeriodicBreathingSeconds { get; set; }

        public float AverageLeak { get; set; }

        public float AverageCPAP { get; set; }

        public float AverageEPAP { get; set; }

        public float AverageIPAP { get; set; }

        public float NinetyPctCPAP { get; set; }

        public float NinetyPctEPAP { get; set; }

        public float NinetyPctIPAP { get; set; }

        public float AutoCPAPPeakAverage { get; set; }

        public bool Suspect { get; set; }
    }
}
