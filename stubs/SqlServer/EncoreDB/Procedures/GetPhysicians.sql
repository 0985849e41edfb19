-- Stand-in for the stored procedure GetPhysicians (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, p.FirstName, p.LastName, p.Registered, p.Title, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.WorkPhone, ci.Fax, ph.UPIN
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
WHERE ph.CompanyID = @CompanyID AND p.Deleted = 0
ORDER BY p.LastName, p.FirstName;
