/*
 * Outreach and order counts for one week, identified by year, week number and start date, covering
 * orders, clinical notifications, total, available, contacted, connected, information changes and
 * attempts.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRWeeklyOutreachStatistics
    {
        public int Year { get; set; }

        public int Week { get; set; }

        public DateTime StartOfWeek { get; set; }

        public int Orders { get; set; }

        public int ClinicalNotifications { get; set; }

        public int Total { get; set; }

        public int Available { get; set; }

        public int Contacted { get; set; }

        public int Connected { get; set; }

        public int InformationChanges { get; set; }

        public int NumAttempts { get; set; }
    }
}
