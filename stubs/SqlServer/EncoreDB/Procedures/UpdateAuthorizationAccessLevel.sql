-- Stand-in for the stored procedure UpdateAuthorizationAccessLevel (SQLite SQL; conventions in ../../README.md).
UPDATE ExternalAuthorization SET AccessLevelID = @AccessLevelID
WHERE AuthorizedCompanyID = (SELECT CompanyID FROM Company WHERE CompanyGUID = @AuthorizedCompanyGuid)
    AND OfficeID = (SELECT OfficeID FROM Office WHERE OfficeGUID = @AuthorizingOfficeGuid AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username));
