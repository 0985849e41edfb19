-- Stand-in for the stored procedure SaveQuestionnaireResponses (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM QuestionnaireTemplate WHERE QuestionnaireTemplateID = @QuestionnaireTemplateID AND IsActive = 1) THEN 2
    WHEN EXISTS (SELECT 1 FROM "@tblResponses" r WHERE NOT EXISTS (SELECT 1 FROM QuestionnaireQuestion q
        WHERE q.QuestionID = r.QuestionID AND q.QuestionnaireTemplateID = @QuestionnaireTemplateID)) THEN 1
    ELSE 0 END AS "@ErrorFlag";
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
SELECT NEWID(), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, 26, COALESCE(@AnswerDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'),
    (SELECT UserID FROM Users WHERE UserName = @UserName)
WHERE @ErrorFlag = 0;
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO QuestionnaireAnswer (InteractionID, QuestionID, Answer)
SELECT @InteractionID, QuestionID, Response FROM "@tblResponses" WHERE @ErrorFlag = 0;
