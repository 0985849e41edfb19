/*
 * An interaction holding ShortFOSQQuestionDT answers, shaped like ESSDT and FOSQDT.
 */
using System.Collections.Generic;

namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ShortFOSQDT : InteractionBaseDT
    {
        public List<ShortFOSQQuestionDT> Questions { get; set; }
    }
}
