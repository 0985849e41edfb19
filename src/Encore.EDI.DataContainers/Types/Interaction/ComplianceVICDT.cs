/*
 * A VIC compliance interaction: days over four hours, provider, recorder, check code and the start
 * date read from the device.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ComplianceVICDT : InteractionBaseDT
    {
        public int DaysMoreThan4Hours { get; set; }

        public string ProvidedBy { get; set; }

        public string RecordedBy { get; set; }

        public string Checkcode { get; set; }

        public DateTime StartDateFromDevice { get; set; }
    }
}
