-- Stand-in for the stored procedure DeletePSTDByPatient (SQLite SQL; conventions in ../../README.md).
DELETE FROM DeviceSessions WHERE PatientID = @PatientID;
DELETE FROM TherapyDayStorage WHERE PatientID = @PatientID;
