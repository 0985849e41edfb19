namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// The answer form of a custom question, stored as its QuestionTypeID.
    /// </summary>
    public enum CustomQuestionType
    {
    }
}
