-- Stand-in for the stored procedure UpdateAllPatientSummarizedData (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientSummarizedData (PatientID, LastUpdatedBy, InteractionCount, LastInteractionTime)
SELECT @PatientID, @Username, COUNT(*), MAX(InteractionTime) FROM Interaction WHERE PatientID = @PatientID AND Deleted = 0
ON CONFLICT (PatientID) DO UPDATE SET LastUpdatedBy = excluded.LastUpdatedBy, InteractionCount = excluded.InteractionCount,
    LastInteractionTime = excluded.LastInteractionTime;
