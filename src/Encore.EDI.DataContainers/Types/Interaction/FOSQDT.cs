/*
 * An interaction holding FOSQQuestionDT answers, shaped like ESSDT and ShortFOSQDT.
 */
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class FOSQDT : InteractionBaseDT
    {
        public List<FOSQQuestionDT> Questions { get; set; }
    }
}
