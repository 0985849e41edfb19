/*
 * Holds one question of a questionnaire template, tied to it by QuestionnaireID, with its
 * position, required flag, text, answer form and a slot for a response.
 */
namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// One question of a questionnaire template.
    /// </summary>
    public class CustomQuestion
    {
        public int ID { get; set; }

        public int Number { get; set; }

        public int QuestionnaireID { get; set; }

        public bool Required { get; set; }

        public string Text { get; set; }

        public CustomQuestionType Type { get; set; }

        public string Response { get; set; }
    }
}
