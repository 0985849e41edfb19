/*
 * An int question number and answer, shaped like ESSQuestionDT.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class FOSQQuestionDT
    {
        public int QuestionNumber { get; set; }

        public int Answer { get; set; }
    }
}
