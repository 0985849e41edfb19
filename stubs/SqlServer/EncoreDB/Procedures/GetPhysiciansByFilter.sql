-- Stand-in for the stored procedure GetPhysiciansByFilter (SQLite SQL; conventions in ../../README.md).
SELECT ph.PhysicianID, p.FirstName, p.LastName, p.Registered, oc.Address1 AS OfficeAddress1, oc.Address2 AS OfficeAddress2, oc.City AS OfficeCity,
    oc.State AS OfficeState, oc.PostalCode AS OfficePostalCode, oc.Country AS OfficeCountry, oc.WorkPhone AS OfficeWorkPhone, oc.Fax AS OfficeFax,
    ph.UPIN, c.CompanyGUID AS "CompanyGuid::uniqueidentifier", c.CompanyName
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID
LEFT JOIN Office o ON o.OfficeID = p.OfficeID LEFT JOIN ContactInformation oc ON oc.ContactInformationID = o.ContactInformationID
LEFT JOIN Company c ON c.CompanyID = ph.CompanyID
WHERE p.Deleted = 0 AND (CASE @FilterType WHEN 'FirstName' THEN p.FirstName WHEN 'LastName' THEN p.LastName WHEN 'UPIN' THEN ph.UPIN
    WHEN 'PostalCode' THEN oc.PostalCode WHEN 'City' THEN oc.City END) LIKE @Value || '%'
ORDER BY p.LastName, p.FirstName;
