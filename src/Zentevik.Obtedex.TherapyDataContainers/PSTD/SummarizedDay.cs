/*
 * Holds one day's therapy summary and has no logic of its own. With the parameterless constructor
 * every value stays at its default, so Day is DateTime.MinValue until it is set.
 */
using System;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    /// <summary>
    /// The summary of one therapy day: durations in seconds, event counts and pressure and leak figures.
    /// </summary>
    public class SummarizedDay
    {
        public SummarizedDay()
        {
        }

        /// <summary>
        /// Sets only the day and where it falls in time. The durations and counts stay 0, the
        /// averages stay 0 and Suspect stays false.
        /// </summary>
        public SummarizedDay(DateTime day, TimeSpan startOfDay, double timeZoneOffset)
        {
            Day = day;
            StartOfDay = startOfDay;
            TimeZoneOffset = timeZoneOffset;
        }

        /// <summary>
        /// PatientSummarizedTherapyDataV4.AddSummarizedDay keys days by this value, so a second day
        /// with the same Day replaces the first.
        /// </summary>
        public DateTime Day { get; set; }

        public TimeSpan StartOfDay { get; set; }

        public double TimeZoneOffset { get; set; }

        public int BlowerTimeDuration { get; set; }

        public int ConnectTimeDuration { get; set; }

        public bool Suspect { get; set; }

        public int ObstructiveApneaCount { get; set; }

        public int HypopneaCount { get; set; }

        public int ClearAirwayApneaCount { get; set; }

        public float LargeLeakSeconds { get; set; }

        public float PeriodicBreathingSeconds { get; set; }

        public float AverageLeak { get; set; }

        public float AverageCPAP { get; set; }

        public float AverageEPAP { get; set; }

        public float AverageIPAP { get; set; }

        public float NinetyPctCPAP { get; set; }

        public float NinetyPctEPAP { get; set; }

        public float NinetyPctIPAP { get; set; }

        public float AutoCPAPPeakAverage { get; set; }
    }
}
