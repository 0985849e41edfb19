-- Stand-in for the stored procedure GetPhysicians (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, ph.CompanyID, p.FirstName, p.LastName, p.Registered, p.Title, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.Country, ci.WorkPhone, ci.Fax, ph.UPIN, ph.SpecialtyID, s.Description AS SpecialtyDescription
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
LEFT JOIN Specialty s ON s.SpecialtyID = ph.SpecialtyID
WHERE (ph.CompanyID = @CompanyID OR ph.PhysicianID IN (SELECT PhysicianID FROM AuthorizedPhysician WHERE CompanyID = @CompanyID)) AND p.Deleted = 0
ORDER BY p.LastName, p.FirstName;
