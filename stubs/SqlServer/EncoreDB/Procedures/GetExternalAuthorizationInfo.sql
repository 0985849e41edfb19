-- Stand-in for the stored procedure GetExternalAuthorizationInfo (SQLite SQL; conventions in ../../README.md).
CREATE TEMP TABLE "#Auth" AS SELECT c.CompanyName, c.CompanyTypeID, c.CompanyID, c.CompanyGUID AS CompanyGuid, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.Country, ci.WorkPhone, c.SetupComplete, o.OfficeGUID, ea.AccessLevelID, o.OfficeID, o.OfficeName,
    RTRIM(CASE WHEN c.CompanyName LIKE '%' || @Value || '%' THEN 'CompanyName,' ELSE '' END
        || CASE WHEN ci.City LIKE '%' || @Value || '%' THEN 'City,' ELSE '' END
        || CASE WHEN ci.State LIKE @Value THEN 'State,' ELSE '' END
        || CASE WHEN ci.PostalCode LIKE @Value || '%' THEN 'PostalCode,' ELSE '' END, ',') AS SearchCategory
FROM ExternalAuthorization ea JOIN Office o ON o.OfficeID = ea.OfficeID JOIN Company c ON c.CompanyID = ea.AuthorizedCompanyID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = c.ContactInformationID
WHERE o.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND o.Deleted = 0;
SELECT COUNT(*) AS "@RecordCount" FROM "#Auth";
SELECT * FROM "#Auth"
ORDER BY CASE WHEN UPPER(@SortOrder) = 'DESC' THEN NULL ELSE CASE @OrderBy WHEN 'CompanyName' THEN CompanyName WHEN 'OfficeName' THEN OfficeName
        WHEN 'City' THEN City WHEN 'State' THEN State WHEN 'AccessLevelID' THEN AccessLevelID ELSE CompanyID END END,
    CASE WHEN UPPER(@SortOrder) = 'DESC' THEN CASE @OrderBy WHEN 'CompanyName' THEN CompanyName WHEN 'OfficeName' THEN OfficeName
        WHEN 'City' THEN City WHEN 'State' THEN State WHEN 'AccessLevelID' THEN AccessLevelID ELSE CompanyID END END DESC, OfficeID
LIMIT @RecordEnd - MAX(@RecordStart, 1) + 1 OFFSET MAX(@RecordStart, 1) - 1;
DROP TABLE "#Auth";
