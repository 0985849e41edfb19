/*
 * An ESS questionnaire interaction, typed as ESS, with an integer score.
 */
namespace Encore.DataContainers
{
    public class ESSData : QuestionnaireData
    {
        public ESSData()
        {
            InteractionType = InteractionTypes.ESS;
        }

        public int Score { get; set; }
    }
}
