-- Stand-in for the stored procedure InsertQuestionnaireTest (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO QuestionnaireTest (InteractionID, PatientID, QuestionNum, Answer, FollowUp) VALUES (@InteractionID, @PatientID, @QuestionNum, @Answer, @FollowUp);
