-- Stand-in for the stored procedure GetPhysicianByGuid (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonID AS ID, p.Registered, p.Title, p.FirstName, p.LastName, ph.CompanyID, ph.GroupPractice, ph.HospitalAffiliation, ph.UPIN AS Upin,
    ph.SpecialtyID, s.Description AS SpecialtyDescription,
    ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.WorkPhone, ci.Fax, ci.Email, ci.URL
FROM Person p JOIN Physician ph ON ph.PhysicianID = p.PersonID
LEFT JOIN Specialty s ON s.SpecialtyID = ph.SpecialtyID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
WHERE p.PersonGUID = @PhysicianGuid AND ph.CompanyID = @CompanyId AND p.Deleted = 0;
