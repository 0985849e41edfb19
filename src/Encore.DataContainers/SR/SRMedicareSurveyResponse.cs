/*
 * Answers to a supply survey for one patient outreach, keyed by its GUID; each answer is nullable,
 * so it can be absent as well as true or false.
 */
using System;

namespace Encore.DataContainers.SR
{
    public class SRMedicareSurveyResponse
    {
        public Guid PatientOutreachGUID { get; set; }

        public bool? UnopenedSupplies { get; set; }

        public bool? AllSuppliesBad { get; set; }

        public bool? MaskAndHeadgearBad { get; set; }

        public bool? CushionsAndPillowsBad { get; set; }

        public bool? TubingBad { get; set; }

        public bool? FilterBad { get; set; }

        public bool? OtherSupplies { get; set; }
    }
}
