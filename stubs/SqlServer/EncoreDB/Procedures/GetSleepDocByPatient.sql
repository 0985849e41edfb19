-- Stand-in for the stored procedure GetSleepDocByPatient (SQLite SQL; conventions in ../../README.md).
SELECT sd.PersonID, sd.PersonGUID, sd.FirstName, sd.MiddleName, sd.LastName, sd.Title, sd.Registered, ph.UPIN, ph.SpecialtyID, ph.GroupPractice
FROM Patient p JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN Physician ph ON ph.PhysicianID = sd.PersonID WHERE p.PatientID = @PatientId;
