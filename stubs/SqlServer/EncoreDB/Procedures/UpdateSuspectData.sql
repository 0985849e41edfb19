-- Stand-in for the stored procedure UpdateSuspectData (SQLite SQL; conventions in ../../README.md).
UPDATE Download SET Suspect = 1
WHERE InteractionID IN (SELECT ID FROM "@SuspectDownloads") AND InteractionID IN (SELECT InteractionID FROM Interaction WHERE PatientID = @PatientID);
UPDATE TherapyDayStorage SET Suspect = 1 WHERE PatientID = @PatientID AND date(DayStorageDate) IN (SELECT date(GenDate) FROM "@SuspectDays");
UPDATE TherapyDayAggregate SET Suspect = 1 WHERE PatientID = @PatientID AND date(DayStorageDate) IN (SELECT date(GenDate) FROM "@SuspectDays");
UPDATE DeviceSessions SET Suspect = 1
WHERE PatientID = @PatientID AND EXISTS (SELECT 1 FROM "@SuspectSessions" s WHERE s.StartDate = DeviceSessions.StartTime AND s.EndDate = DeviceSessions.EndTime);
