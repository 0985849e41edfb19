-- Stand-in for the stored procedure GetExternalAuthorizations (SQLite SQL; conventions in ../../README.md).
SELECT o.CompanyID, o.OfficeID, o.OfficeName, o.OfficeGUID AS "OfficeGuid::uniqueidentifier", ea.AuthorizedCompanyID, ea.AccessLevelID,
    c.CompanyName, c.CompanyGUID AS "CompanyGuid::uniqueidentifier", c.CompanyTypeID
FROM ExternalAuthorization ea JOIN Office o ON o.OfficeID = ea.OfficeID JOIN Company c ON c.CompanyID = ea.AuthorizedCompanyID
WHERE o.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY o.OfficeID, ea.AuthorizedCompanyID;
