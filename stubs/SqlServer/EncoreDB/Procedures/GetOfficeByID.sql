-- Stand-in for the stored procedure GetOfficeByID (SQLite SQL; conventions in ../../README.md).
-- @Deleted (when sent) picks live (0) or deleted (1) offices.
SELECT o.OfficeID, o.OfficeName, o.OfficeTypeID, o.Registered, o.CompanyID, o.OfficeGUID, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.Country, ci.HomePhone, ci.AlternatePhone, ci.WorkPhone, ci.Fax, ci.Email, ci.URL, o.ContactName, o.TimeZoneID, tz.Modifier, tz.Description,
    o.DSTObserved, o.ExternalID, o.BillTo, o.Logo IS NOT NULL AS "HasLogo::bit"
FROM Office o JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID LEFT JOIN TimeZone tz ON tz.TimeZoneID = o.TimeZoneID
WHERE o.OfficeID = @OfficeID AND o.Deleted = COALESCE(@Deleted, o.Deleted);
