using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// Compliance figures a patient phoned in from the device display.
    /// </summary>
    public class PhoneInComplianceInteractionData : InteractionData
    {
        public PhoneInComplianceInteractionData()
        {
            InteractionType = InteractionTypes.PhoneInCompliance;
        }

        public double TotalTherapyHours { get; set; }

        public int TotalSessions4Hours { get; set; }

        public int Checksum { get; set; }

        public int HumidifierSetting { get; set; }

        public double TotalBlowerHours { get; set; }

        public DateTime TherapyStartDate { get; set; }

        public int SessionsMoreThan4HoursIn7Days { get; set; }

        public int SessionsMoreThan4HoursIn30Days { get; set; }

        public double TherapyHours7DayAverage { get; set; }

        public double TherapyHours30DayAverage { get; set; }

        /// <summary>
        /// Whether the therapy data behind the interaction has been fully processed.
        /// </summary>
        public bool ComplianceDataComplete { get; set; }
    }
}
