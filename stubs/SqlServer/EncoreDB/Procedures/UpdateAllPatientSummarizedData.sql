-- Stand-in for the stored procedure UpdateAllPatientSummarizedData (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO PatientSummarizedData (PatientID, InteractionCount, LastInteractionTime, LastUpdateTime, UpdatedBy)
SELECT @PatientID, COUNT(*), MAX(InteractionTime), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @Username FROM Interaction WHERE PatientID = @PatientID AND Deleted = 0;
