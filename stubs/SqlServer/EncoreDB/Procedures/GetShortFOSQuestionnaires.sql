-- Stand-in for the stored procedure GetShortFOSQuestionnaires (SQLite SQL; conventions in ../../README.md).
SELECT i.InteractionID, i.InteractionTime, i.PatientID, i.CreatedBy,
    MAX(CASE WHEN t.QuestionNum = 1 THEN t.Answer END) AS "Q1::int",
    MAX(CASE WHEN t.QuestionNum = 2 THEN t.Answer END) AS "Q2::int",
    MAX(CASE WHEN t.QuestionNum = 3 THEN t.Answer END) AS "Q3::int",
    MAX(CASE WHEN t.QuestionNum = 4 THEN t.Answer END) AS "Q4::int",
    MAX(CASE WHEN t.QuestionNum = 5 THEN t.Answer END) AS "Q5::int",
    MAX(CASE WHEN t.QuestionNum = 6 THEN t.Answer END) AS "Q6::int",
    MAX(CASE WHEN t.QuestionNum = 7 THEN t.Answer END) AS "Q7::int",
    MAX(CASE WHEN t.QuestionNum = 8 THEN t.Answer END) AS "Q8::int",
    MAX(CASE WHEN t.QuestionNum = 9 THEN t.Answer END) AS "Q9::int",
    MAX(CASE WHEN t.QuestionNum = 10 THEN t.Answer END) AS "Q10::int"
FROM Interaction i LEFT JOIN QuestionnaireTest t ON t.InteractionID = i.InteractionID
WHERE i.PatientID = @PatientID AND i.InteractionTypeID = 42 AND i.Deleted = 0 AND (@InteractionID IS NULL OR i.InteractionID = @InteractionID)
GROUP BY i.InteractionID, i.InteractionTime, i.PatientID, i.CreatedBy
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
