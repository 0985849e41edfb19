-- Stand-in for the stored procedure GetFirstUsageDateByPatient (SQLite SQL; conventions in ../../README.md).
SELECT MIN(DayStorageDate) AS "@FirstStartDate" FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage > 0 AND Suspect = 0;
