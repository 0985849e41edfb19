-- Stand-in for the stored procedure GetPatientByGUID (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID WHERE pe.PersonGUID = @PatientGUID) AS "@PatientExists";
