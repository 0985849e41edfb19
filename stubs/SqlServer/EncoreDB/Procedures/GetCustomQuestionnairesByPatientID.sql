-- Stand-in for the stored procedure GetCustomQuestionnairesByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT DISTINCT i.InteractionID, i.InteractionTime, i.PatientID, t.TemplateName
FROM Interaction i JOIN QuestionnaireAnswer a ON a.InteractionID = i.InteractionID JOIN QuestionnaireQuestion q ON q.QuestionID = a.QuestionID
    JOIN QuestionnaireTemplate t ON t.QuestionnaireTemplateID = q.QuestionnaireTemplateID
WHERE i.PatientID = @PatientID AND i.InteractionTypeID = 26 AND i.Deleted = 0 AND (@InteractionID IS NULL OR i.InteractionID = @InteractionID)
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
