/*
 * One numbered answer, both ints; nothing here bounds either value.
 */
namespace Encore.EDI.DataContainers.Types.Interaction
{
    public class ESSQuestionDT
    {
        public int QuestionNumber { get; set; }

        public int Answer { get; set; }
    }
}
