-- Stand-in for the stored procedure GetFollowUpQuestionnaires (SQLite SQL; conventions in ../../README.md).
SELECT i.InteractionID, i.InteractionTime, i.PatientID, i.CreatedBy, cb.FirstName AS CreatedByFirstName, cb.LastName AS CreatedByLastName,
    MAX(CASE WHEN t.QuestionNum = 1 THEN t.Answer END) AS "Q1::int",
    MAX(CASE WHEN t.QuestionNum = 2 THEN t.Answer END) AS "Q2::int",
    MAX(CASE WHEN t.QuestionNum = 3 THEN t.Answer END) AS "Q3::int",
    MAX(CASE WHEN t.QuestionNum = 4 THEN t.Answer END) AS "Q4::int",
    MAX(CASE WHEN t.QuestionNum = 5 THEN t.Answer END) AS "Q5::int",
    MAX(CASE WHEN t.QuestionNum = 6 THEN t.Answer END) AS "Q6::int",
    MAX(CASE WHEN t.QuestionNum = 7 THEN t.Answer END) AS "Q7::int",
    MAX(CASE WHEN t.QuestionNum = 8 THEN t.Answer END) AS "Q8::int",
    MAX(CASE WHEN t.QuestionNum = 9 THEN t.Answer END) AS "Q9::int",
    MAX(CASE WHEN t.QuestionNum = 10 THEN t.Answer END) AS "Q10::int",
    MAX(CASE WHEN t.QuestionNum = 11 THEN t.Answer END) AS "Q11::int",
    MAX(CASE WHEN t.QuestionNum = 12 THEN t.Answer END) AS "Q12::int",
    MAX(CASE WHEN t.QuestionNum = 1 THEN t.FollowUp END) AS "F1::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 2 THEN t.FollowUp END) AS "F2::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 3 THEN t.FollowUp END) AS "F3::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 4 THEN t.FollowUp END) AS "F4::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 5 THEN t.FollowUp END) AS "F5::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 6 THEN t.FollowUp END) AS "F6::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 7 THEN t.FollowUp END) AS "F7::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 8 THEN t.FollowUp END) AS "F8::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 9 THEN t.FollowUp END) AS "F9::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 10 THEN t.FollowUp END) AS "F10::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 11 THEN t.FollowUp END) AS "F11::nvarchar",
    MAX(CASE WHEN t.QuestionNum = 12 THEN t.FollowUp END) AS "F12::nvarchar"
FROM Interaction i LEFT JOIN QuestionnaireTest t ON t.InteractionID = i.InteractionID LEFT JOIN Person cb ON cb.PersonID = i.CreatedBy
WHERE i.PatientID = @PatientID AND i.InteractionTypeID = 41 AND i.Deleted = 0 AND (@InteractionID IS NULL OR i.InteractionID = @InteractionID)
GROUP BY i.InteractionID, i.InteractionTime, i.PatientID, i.CreatedBy, cb.FirstName, cb.LastName
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
