-- Stand-in for the stored procedure GetClinicianByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT cl.PersonID AS ClinicianID, cl.FirstName, cl.LastName, cl.Registered
FROM Patient p JOIN Person cl ON cl.PersonID = p.ClinicianID WHERE p.PatientID = @PatientID;
