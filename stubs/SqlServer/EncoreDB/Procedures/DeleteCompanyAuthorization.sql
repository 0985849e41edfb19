-- Stand-in for the stored procedure DeleteCompanyAuthorization (SQLite SQL; conventions in ../../README.md).
DELETE FROM ExternalAuthorization WHERE AuthorizedCompanyID = (SELECT CompanyID FROM Company WHERE CompanyGUID = @AuthorizedCompanyGuid)
    AND OfficeID = (SELECT OfficeID FROM Office WHERE OfficeGUID = @AuthorizingOfficeGuid AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username));
