-- Stand-in for the stored procedure GetQuestionsByTemplateID (SQLite SQL; conventions in ../../README.md).
SELECT QuestionID, QuestionOrderID, QuestionnaireTemplateID, IsRequired, QuestionText, QuestionTypeID
FROM QuestionnaireQuestion WHERE QuestionnaireTemplateID = @QuestionnaireTemplateID
ORDER BY QuestionOrderID;
