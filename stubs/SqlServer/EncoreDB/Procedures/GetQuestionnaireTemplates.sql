-- Stand-in for the stored procedure GetQuestionnaireTemplates (SQLite SQL; conventions in ../../README.md).
SELECT t.QuestionnaireTemplateID, t.TemplateName, t.TemplateVersion, t.IsActive, t.ModifiedBy, t.DateCreated,
    EXISTS (SELECT 1 FROM QuestionnaireAnswer a JOIN QuestionnaireQuestion q ON q.QuestionID = a.QuestionID
            WHERE q.QuestionnaireTemplateID = t.QuestionnaireTemplateID) AS "HasData::bit"
FROM QuestionnaireTemplate t JOIN Users u ON u.CompanyID = t.CompanyID AND u.UserName = @Username
ORDER BY t.TemplateName;
