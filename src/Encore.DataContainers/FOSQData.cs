/*
 * An FOSQ questionnaire interaction, typed as FOSQ, with a fractional score.
 */
namespace Encore.DataContainers
{
    public class FOSQData : QuestionnaireData
    {
        public FOSQData()
        {
            InteractionType = InteractionTypes.FOSQ;
        }

        public double Score { get; set; }
    }
}
