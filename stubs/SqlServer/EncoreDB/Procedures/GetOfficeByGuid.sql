-- Stand-in for the stored procedure GetOfficeByGuid (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeID, o.OfficeName, o.ContactName, o.CompanyID, o.Registered, o.ExternalID AS ExternalId,
    ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.WorkPhone, ci.Fax, ci.Email, ci.URL
FROM Office o LEFT JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID
WHERE o.OfficeGUID = @OfficeGuid AND o.CompanyID = @CompanyId AND o.Deleted = 0;
