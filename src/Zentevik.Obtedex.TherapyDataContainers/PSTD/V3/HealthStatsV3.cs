/*
 * Version 3 health statistics for one date, kept as a map from each statistic to its value.
 */
using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    public class HealthStatsV3 : HealthStats
    {
        public HealthStatsV3()
        {
            // Stats starts empty rather than null, so values can be added straight away.
            Stats = new Dictionary<HealthNotificationStatistics, double>();
        }

        public DateTime Date { get; set; }

        public Dictionary<HealthNotificationStatistics, double> Stats { get; set; }

        public override int Version
        {
            get { return 3; }
        }
    }
}
