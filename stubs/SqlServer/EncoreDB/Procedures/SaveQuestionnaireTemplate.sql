-- Stand-in for the stored procedure SaveQuestionnaireTemplate (SQLite SQL; conventions in ../../README.md).
INSERT INTO QuestionnaireTemplate (CompanyID, TemplateName, TemplateVersion, IsActive, ModifiedBy, DateCreated)
SELECT @CompanyID, @TemplateName, 1, @IsActive, @ModifiedBy, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE @QuestionnaireTemplateID IS NULL;
SELECT COALESCE(@QuestionnaireTemplateID, last_insert_rowid()) AS "@TemplateID",
    CASE WHEN @QuestionnaireTemplateID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM QuestionnaireTemplate
        WHERE QuestionnaireTemplateID = @QuestionnaireTemplateID AND CompanyID = @CompanyID) THEN 'Questionnaire template not found' END AS "@ERROR";
UPDATE QuestionnaireTemplate SET TemplateName = @TemplateName, IsActive = @IsActive, TemplateVersion = TemplateVersion + 1
WHERE QuestionnaireTemplateID = @QuestionnaireTemplateID;
DELETE FROM QuestionnaireQuestion WHERE QuestionnaireTemplateID = @TemplateID
    AND QuestionID NOT IN (SELECT QuestionID FROM "@tblQuestions" WHERE QuestionID IS NOT NULL);
UPDATE QuestionnaireQuestion SET
    QuestionOrderID = (SELECT q.QuestionOrderID FROM "@tblQuestions" q WHERE q.QuestionID = QuestionnaireQuestion.QuestionID),
    QuestionText = (SELECT q.QuestionText FROM "@tblQuestions" q WHERE q.QuestionID = QuestionnaireQuestion.QuestionID),
    IsRequired = (SELECT q.IsRequired FROM "@tblQuestions" q WHERE q.QuestionID = QuestionnaireQuestion.QuestionID),
    QuestionTypeID = (SELECT q.QuestionTypeID FROM "@tblQuestions" q WHERE q.QuestionID = QuestionnaireQuestion.QuestionID)
WHERE QuestionnaireTemplateID = @TemplateID AND QuestionID IN (SELECT QuestionID FROM "@tblQuestions");
INSERT INTO QuestionnaireQuestion (QuestionnaireTemplateID, QuestionOrderID, QuestionText, IsRequired, QuestionTypeID)
SELECT @TemplateID, QuestionOrderID, QuestionText, IsRequired, QuestionTypeID FROM "@tblQuestions"
WHERE COALESCE(QuestionID, 0) <= 0 ORDER BY QuestionOrderID;
