-- Stand-in for the stored procedure GetPatientIDByGUID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT p.PatientID FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID WHERE pe.PersonGUID = @PatientGUID) AS "@PatientID";
