-- Stand-in for the stored procedure GetTherapyDataInteractionsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT InteractionID, InteractionTime FROM Interaction
WHERE PatientID = @PatientID AND InteractionTypeID = 1 AND Deleted = 0
  AND (@StartTime IS NULL OR InteractionTime >= @StartTime) AND (@EndTime IS NULL OR InteractionTime <= @EndTime)
ORDER BY InteractionTime;
