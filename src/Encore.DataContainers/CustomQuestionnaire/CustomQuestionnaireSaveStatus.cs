namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// The outcome of saving questionnaire responses (the procedure's @ErrorFlag).
    /// </summary>
    public enum CustomQuestionnaireSaveStatus
    {
        Success = 0,
        ProcessingError = 1,
        TemplateInactive = 2
    }
}
