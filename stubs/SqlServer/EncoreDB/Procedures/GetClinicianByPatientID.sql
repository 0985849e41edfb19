-- Stand-in for the stored procedure GetClinicianByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT cl.PersonID, cl.PersonGUID, cl.FirstName, cl.MiddleName, cl.LastName, cl.Title, cl.Registered
FROM Patient p JOIN Person cl ON cl.PersonID = p.ClinicianID WHERE p.PatientID = @PatientID;
