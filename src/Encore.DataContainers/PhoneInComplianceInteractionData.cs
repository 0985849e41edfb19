using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// Compliance figures a patient's device reported over the phone.
    /// </summary>
    public class PhoneInComplianceInteractionData : InteractionData
    {
        public DateTime TherapyStartDate { get; set; }

        public double TotalBlowerHours { get; set; }

        public int TotalSessions4Hours { get; set; }

        public double TotalTherapyHours { get; set; }

        public int Checksum { get; set; }

        public int HumidifierSetting { get; set; }

        public double TherapyHours7DayAverage { get; set; }

        public double TherapyHours30DayAverage { get; set; }

        public int SessionsMoreThan4HoursIn7Days { get; set; }

        public int SessionsMoreThan4HoursIn30Days { get; set; }

        public override InteractionTypes InteractionType
        {
            get { return InteractionTypes.PhoneInCompliance; }
        }
    }
}
