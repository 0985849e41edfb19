/*
 * An int question number and answer, shaped like the other question types.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ShortFOSQQuestionDT
    {
        public int QuestionNumber { get; set; }

        public int Answer { get; set; }
    }
}
