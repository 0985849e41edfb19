-- Stand-in for the stored procedure AssignPatientToUser (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO UserPatients (UserID, PatientID) VALUES (@UserID, @PatientID);
