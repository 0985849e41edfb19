/*
 * An interaction holding therapy usage figures: hours as doubles, session counts as ints, 7- and
 * 30-day figures, a checksum, a humidifier setting and the therapy start date. Nothing here checks
 * the checksum against the totals.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class PhoneInComplianceDT : InteractionBaseDT
    {
        public double TotalTherapyHours { get; set; }

        public int TotalSessions4Hours { get; set; }

        public double TotalBlowerHours { get; set; }

        public int Checksum { get; set; }

        public int HumidifierSettings { get; set; }

        public DateTime TherapyStartDate { get; set; }

        public double TherapyHours7DayAverage { get; set; }

        public double TherapyHours30DayAverage { get; set; }

        public int SessionsMoreThan4HoursIn7Days { get; set; }

        public int SessionsMoreThan4HoursIn30Days { get; set; }
    }
}
