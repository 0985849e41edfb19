-- Stand-in for the stored procedure GetUserProfile (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID, u.UserName, u.Deleted, u.PatientAccessFilter, u.Locked, u.ExternalID, p.PersonGUID AS "PersonGUID::uniqueidentifier",
    p.FirstName, p.LastName, p.Title, p.Registered, o.OfficeTypeID, o.OfficeID, o.OfficeName, p.CompanyID, o.TimeZoneID,
    oc.Address1 AS OfficeAddress1, oc.Address2 AS OfficeAddress2, oc.City AS OfficeCity, oc.State AS OfficeState, oc.PostalCode AS OfficePostalCode,
    oc.Country AS OfficeCountry, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.Email, ci.WorkPhone, ci.Fax
FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
LEFT JOIN Office o ON o.OfficeID = p.OfficeID LEFT JOIN ContactInformation oc ON oc.ContactInformationID = o.ContactInformationID
WHERE (@UserID IS NULL AND u.UserName = @Username) OR u.UserID = @UserID;
