using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A compliance verification code (VIC) reported for a patient.
    /// </summary>
    public class ComplianceVICInteractionData : InteractionData
    {
        public int DaysMoreThan4Hours { get; set; }

        public string Checkcode { get; set; }

        public string ProvidedBy { get; set; }

        public string RecordedBy { get; set; }

        public DateTime StartDateFromDevice { get; set; }

        /// <summary>
        /// Whether the therapy data behind the interaction has been fully processed.
        /// </summary>
        public bool ComplianceDataComplete { get; set; }
    }
}
