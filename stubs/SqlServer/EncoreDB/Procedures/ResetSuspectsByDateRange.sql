-- Stand-in for the stored procedure ResetSuspectsByDateRange (SQLite SQL; conventions in ../../README.md).
-- Sessions and days from the day of @StartDate to the day of @EndDate, both included.
UPDATE DeviceSessions SET Suspect = 0 WHERE PatientID = @PatientID AND date(StartTime) BETWEEN date(@StartDate) AND date(@EndDate);
UPDATE TherapyDayStorage SET Suspect = 0 WHERE PatientID = @PatientID AND date(DayStorageDate) BETWEEN date(@StartDate) AND date(@EndDate);
UPDATE TherapyDayAggregate SET Suspect = 0 WHERE PatientID = @PatientID AND date(DayStorageDate) BETWEEN date(@StartDate) AND date(@EndDate);
