-- Stand-in for the stored procedure SaveQuestionnaireStatus (SQLite SQL; conventions in ../../README.md).
UPDATE QuestionnaireTemplate SET IsActive = @IsActive, ModifiedBy = @Username
WHERE QuestionnaireTemplateID = @QuestionnaireTemplateID AND CompanyID = @CompanyID;
