/*
 * Questionnaire data tagged with the ShortFOSQ interaction type, adding a numeric score.
 */
namespace Encore.DataContainers
{
    public class ShortFOSQData : QuestionnaireData
    {
        public ShortFOSQData()
        {
            InteractionType = InteractionTypes.ShortFOSQ;
        }

        public double Score { get; set; }
    }
}
