/*
 * An interaction holding answers as a list of ESSQuestionDT pairs, null until assigned.
 */
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ESSDT : InteractionBaseDT
    {
        public List<ESSQuestionDT> Questions { get; set; }
    }
}
