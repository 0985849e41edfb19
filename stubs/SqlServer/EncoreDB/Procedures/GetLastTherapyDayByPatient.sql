-- Stand-in for the stored procedure GetLastTherapyDayByPatient (SQLite SQL; conventions in ../../README.md).
SELECT MAX(DayStorageDate) AS "LastTherapyDay::datetime" FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage > 0;
