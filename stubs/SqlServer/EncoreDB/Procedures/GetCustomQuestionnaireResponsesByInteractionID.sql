-- Stand-in for the stored procedure GetCustomQuestionnaireResponsesByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT t.TemplateName, t.TemplateVersion, i.InteractionTime, cb.Title AS CreatedByTitle, cb.FirstName AS CreatedByFirstName,
    cb.LastName AS CreatedByLastName, q.QuestionID, q.QuestionOrderID, q.IsRequired, q.QuestionText, a.Answer AS Response
FROM Interaction i JOIN QuestionnaireAnswer a ON a.InteractionID = i.InteractionID JOIN QuestionnaireQuestion q ON q.QuestionID = a.QuestionID
    JOIN QuestionnaireTemplate t ON t.QuestionnaireTemplateID = q.QuestionnaireTemplateID LEFT JOIN Person cb ON cb.PersonID = i.CreatedBy
WHERE i.InteractionID = @InteractionID
ORDER BY q.QuestionOrderID;
