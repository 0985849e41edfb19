/*
 * An interaction recording a patient contact, with reason and type each carried three ways:
 * display text, an external id string and a Guid. Nothing here keeps the three consistent.
 */
using System;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class PatientContactDT : InteractionBaseDT
    {
        public string ContactReason { get; set; }

        public string Notes { get; set; }

        public string ContactType { get; set; }

        public DateTime ContactDate { get; set; }

        public string ContactReasonExternalID { get; set; }

        public Guid ContactReasonGUID { get; set; }

        public string ContactTypeExternalID { get; set; }

        public Guid ContactTypeGUID { get; set; }
    }
}
