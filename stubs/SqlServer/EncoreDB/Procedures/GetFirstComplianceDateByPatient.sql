-- Stand-in for the stored procedure GetFirstComplianceDateByPatient (SQLite SQL; conventions in ../../README.md).
-- The first day with 4 hours (14400 s) of usage or more.
SELECT MIN(DayStorageDate) AS "@FirstStartDate" FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage >= 14400 AND Suspect = 0;
