-- Stand-in for the stored procedure GetSleepDocByPatient (SQLite SQL; conventions in ../../README.md).
SELECT sd.PersonID AS SleepDrID, sd.FirstName, sd.LastName, sd.Title, sd.Registered, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ph.GroupPractice, ci.WorkPhone, ci.Fax, ci.Email
FROM Patient p JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN Physician ph ON ph.PhysicianID = sd.PersonID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = sd.ContactInformationID
WHERE p.PatientID = @PatientId;
