-- Stand-in for the stored procedure GetAuthorizedPhysicians (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, p.FirstName, p.LastName, p.Registered, p.PersonGUID, c.CompanyName, ci.Address1, ci.City, ci.State, ci.PostalCode, ci.WorkPhone,
    ci.Fax, ph.UPIN, ph.SpecialtyID, s.Description AS SpecialtyDescription, ph.ExternalID, ph.GroupPractice, o.OfficeName, oci.Address1 AS OfficeAddress1,
    oci.City AS OfficeCity, oci.State AS OfficeState, oci.PostalCode AS OfficePostalCode, oci.WorkPhone AS OfficeWorkPhone, oci.Fax AS OfficeFax
FROM AuthorizedPhysician ap JOIN Physician ph ON ph.PhysicianID = ap.PhysicianID JOIN Person p ON p.PersonID = ph.PhysicianID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
LEFT JOIN Company c ON c.CompanyID = ph.CompanyID
LEFT JOIN Specialty s ON s.SpecialtyID = ph.SpecialtyID
LEFT JOIN Office o ON o.OfficeID = p.OfficeID
LEFT JOIN ContactInformation oci ON oci.ContactInformationID = o.ContactInformationID
WHERE ap.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY p.LastName, p.FirstName;
