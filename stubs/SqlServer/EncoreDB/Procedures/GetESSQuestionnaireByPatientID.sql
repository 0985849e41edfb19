-- Stand-in for the stored procedure GetESSQuestionnaireByPatientID (SQLite SQL; conventions in ../../README.md).
WITH pick AS (SELECT InteractionID FROM Interaction WHERE PatientID = @PatientID AND InteractionTypeID = 40 AND Deleted = 0
              ORDER BY InteractionTime DESC, InteractionID DESC LIMIT 1)
SELECT i.InteractionID AS "InteractionID::int", i.InteractionGUID AS "InteractionGUID::uniqueidentifier", i.PatientID AS "PatientID::int",
    i.InteractionTime AS "InteractionTime::datetime", i.LastUpdateTime AS "LastUpdateTime::datetime", i.CreatedBy AS "CreatedBy::int",
    s.Score AS "ESSScore::int", NULL AS "QuestionNum::tinyint", NULL AS "Answer::tinyint", 0 AS RowOrder, 0 AS QuestionOrder
FROM pick JOIN Interaction i ON i.InteractionID = pick.InteractionID LEFT JOIN QuestionnaireSummary s ON s.InteractionID = i.InteractionID
UNION ALL
SELECT t.InteractionID, NULL, t.PatientID, NULL, NULL, NULL, NULL, t.QuestionNum, t.Answer, 1, t.QuestionNum
FROM pick JOIN QuestionnaireTest t ON t.InteractionID = pick.InteractionID
ORDER BY RowOrder, QuestionOrder;
