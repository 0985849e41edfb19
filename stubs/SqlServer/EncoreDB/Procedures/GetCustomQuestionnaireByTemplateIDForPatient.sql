-- Stand-in for the stored procedure GetCustomQuestionnaireByTemplateIDForPatient (SQLite SQL; conventions in ../../README.md).
SELECT t.TemplateName, t.TemplateVersion, q.QuestionID, q.QuestionOrderID, q.IsRequired, q.QuestionText, NULL AS "Response::nvarchar"
FROM QuestionnaireTemplate t JOIN QuestionnaireQuestion q ON q.QuestionnaireTemplateID = t.QuestionnaireTemplateID
WHERE t.QuestionnaireTemplateID = @QuestionnaireTemplateID
ORDER BY q.QuestionOrderID;
