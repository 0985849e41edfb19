-- Stand-in for the stored procedure GetAuthorizedPhysicians (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, p.FirstName, p.LastName, p.Registered, ci.Address1, ci.City, ci.State, ci.PostalCode, ci.WorkPhone, ci.Fax, ph.UPIN
FROM AuthorizedPhysician ap JOIN Physician ph ON ph.PhysicianID = ap.PhysicianID JOIN Person p ON p.PersonID = ph.PhysicianID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
WHERE ap.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY p.LastName, p.FirstName;
