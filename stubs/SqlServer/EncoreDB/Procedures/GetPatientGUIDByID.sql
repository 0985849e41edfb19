-- Stand-in for the stored procedure GetPatientGUIDByID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT pe.PersonGUID FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID WHERE p.PatientID = @PatientID) AS "@PatientGUID";
