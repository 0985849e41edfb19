-- Stand-in for the stored procedure GetExternalRegisteredPhysicians (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, p.FirstName, p.LastName, p.Registered, p.Title, ph.UPIN, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.WorkPhone, ci.Fax
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
WHERE ph.CompanyID = @CompanyID AND p.Registered = 1 AND p.Deleted = 0
ORDER BY p.LastName, p.FirstName;
