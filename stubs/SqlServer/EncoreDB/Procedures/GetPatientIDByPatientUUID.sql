-- Stand-in for the stored procedure GetPatientIDByPatientUUID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PatientID FROM Patient WHERE PatientUUID = @PatientUUID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username))
    AS "@PatientID";
