-- Stand-in for the stored procedure GetPatientPhoto (SQLite SQL; conventions in ../../README.md).
SELECT Photo FROM Patient WHERE PatientID = @PatientID;
