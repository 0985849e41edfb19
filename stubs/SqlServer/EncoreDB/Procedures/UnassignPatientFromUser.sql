-- Stand-in for the stored procedure UnassignPatientFromUser (SQLite SQL; conventions in ../../README.md).
DELETE FROM UserPatients WHERE UserID = @UserID AND PatientID = @PatientID;
