-- Stand-in for the stored procedure ResetSuspects (SQLite SQL; conventions in ../../README.md).
UPDATE Download SET Suspect = 0 WHERE InteractionID IN (SELECT InteractionID FROM Interaction WHERE PatientID = @PatientID);
UPDATE DeviceSessions SET Suspect = 0 WHERE PatientID = @PatientID;
UPDATE TherapyDayStorage SET Suspect = 0 WHERE PatientID = @PatientID;
UPDATE TherapyDayAggregate SET Suspect = 0 WHERE PatientID = @PatientID;
