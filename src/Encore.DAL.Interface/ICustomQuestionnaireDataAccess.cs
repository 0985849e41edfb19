/*
 * Manages custom questionnaire templates: it lists templates, reads a template's questions, saves
 * a template together with its question list and switches a template active or inactive.
 * GetActiveTemplates is the only method keyed by a patient.
 */
using System.Collections.Generic;
using Encore.DataContainers.CustomQuestionnaire;

namespace Encore.DAL.Interface
{
    public interface ICustomQuestionnaireDataAccess
    {
        IList<CustomQuestionnaire> GetActiveTemplates(int patientID);

        IList<CustomQuestionnaire> GetQuestionnaireTemplates();

        void SaveQuestionnaireTemplate(CustomQuestionnaire customQuestionnaire, IList<CustomQuestion> questions);

        IList<CustomQuestion> GetTemplateQuestions(int questionnaireTemplateID);

        void UpdateQuestionnaireTemplateStatus(int questionnaireTemplateID, bool active);
    }
}
