using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Zentevik.Obtedex.TherapySummarization.Main
{
    public static class SummarizedTherapyDataMerger
    {
        /// <summary>
        /// The day's aggregate figures. AHI and the clear airway index are events per hour of connect time;
        /// a day without connect time (a placeholder day has -1) has indexes of 0.
        /// </summary>
        public static TherapyDayAggregate GetAggregateDataForDay(SummarizedDay day)
        {
            double hours = day.ConnectTimeDuration > 0 ? day.ConnectTimeDuration / 3600d : 0;

            return new TherapyDayAggregate
            {
                AHI = hours > 0 ? (day.ObstructiveApneaCount + day.HypopneaCount + day.ClearAirwayApneaCount) / hours : 0,
                ClearAirwayApnea = hours > 0 ? day.ClearAirwayApneaCount / hours : 0,
                LargeLeakSeconds = day.LargeLeakSeconds,
                PeriodicBreathingSeconds = day.PeriodicBreathingSeconds,
                AverageLeak = day.AverageLeak,
                AverageCPAP = day.AverageCPAP,
                AverageEPAP = day.AverageEPAP,
                AverageIPAP = day.AverageIPAP,
                NinetyPctCPAP = day.NinetyPctCPAP,
                NinetyPctEPAP = day.NinetyPctEPAP,
                NinetyPctIPAP = day.NinetyPctIPAP,
                AutoCPAPPeakAverage = day.AutoCPAPPeakAverage,
                Suspect = day.Suspect
            };
        }
    }
}
