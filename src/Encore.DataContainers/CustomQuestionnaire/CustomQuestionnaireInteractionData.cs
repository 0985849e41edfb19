/*
 * Records a patient's custom questionnaire as an interaction, keeping the template's title and
 * version and the title and name of whoever created it.
 */
namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// A custom questionnaire answered by a patient.
    /// </summary>
    public class CustomQuestionnaireInteractionData : InteractionData
    {
        public CustomQuestionnaireInteractionData()
        {
            // Tags each new instance as a custom-questionnaire interaction, so code that reads
            // InteractionType can tell it apart.
            InteractionType = InteractionTypes.CustomQuestionnaire;
        }

        public string QuestionnaireTitle { get; set; }

        public int QuestionnaireVersion { get; set; }

        public string InteractionCreatedByTitle { get; set; }

        public string InteractionCreatedByFirstName { get; set; }

        public string InteractionCreatedByLastName { get; set; }
    }
}
