-- Stand-in for the stored procedure GetTherapyDayStorageByPatient (SQLite SQL; conventions in ../../README.md).
SELECT PatientID, DayStorageDate, TherapyDayStorageData, CompressionTypeID, Suspect
FROM TherapyDayStorage WHERE PatientID = @PatientID ORDER BY DayStorageDate;
