-- Stand-in for the stored procedure GetLastComplianceDateByPatient (SQLite SQL; conventions in ../../README.md).
-- The last day with 4 hours (14400 s) of usage or more.
SELECT MAX(DayStorageDate) AS "@LastEndDate" FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage >= 14400 AND Suspect = 0;
