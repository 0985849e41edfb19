-- Stand-in for the stored procedure InsertQuestionnaireSummary (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO QuestionnaireSummary (InteractionID, PatientID, Score) VALUES (@InteractionID, @PatientID, @Score);
