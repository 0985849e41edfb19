-- Stand-in for the stored procedure GetPhysicianProfile (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, ph.PhysicianID AS ID, ph.CompanyID, ph.ExternalID AS ExternalId, s.Description AS SpecialtyDescription, p.FirstName, p.LastName, p.Title, p.Registered, ph.SpecialtyID, ph.UPIN, ph.GroupPractice, ph.HospitalAffiliation,
    oc.Address1 AS OfficeAddress1, oc.Address2 AS OfficeAddress2, oc.City AS OfficeCity, oc.State AS OfficeState, oc.PostalCode AS OfficePostalCode,
    oc.Country AS OfficeCountry, oc.HomePhone AS OfficeHomePhone, oc.WorkPhone AS OfficeWorkPhone, oc.AlternatePhone AS OfficeAlternatePhone, oc.Fax AS OfficeFax,
    ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.HomePhone, ci.WorkPhone, ci.AlternatePhone, ci.Fax, ci.Email, ci.URL
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID LEFT JOIN Specialty s ON s.SpecialtyID = ph.SpecialtyID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
LEFT JOIN Office o ON o.OfficeID = p.OfficeID LEFT JOIN ContactInformation oc ON oc.ContactInformationID = o.ContactInformationID
WHERE ph.PhysicianID = @PhysicianID;
