-- Stand-in for the stored procedure UnassignAllUsersFromPatient (SQLite SQL; conventions in ../../README.md).
DELETE FROM UserPatients WHERE PatientID = @PatientID;
