-- Stand-in for the stored procedure DoesPatientGuidExistByCompany (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID WHERE pe.PersonGUID = @PatientGUID AND p.CompanyID = @CompanyId)
    AS "@PatientExists";
