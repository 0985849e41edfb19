-- Stand-in for the stored procedure InsertCompanyAuthorization (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Office WHERE OfficeID = @AuthorizedOfficeID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username))
    THEN 'Office ' || COALESCE(@AuthorizedOfficeID, 'NULL') || ' is not an office of the user''s company' END AS "@ERROR";
INSERT OR REPLACE INTO ExternalAuthorization (OfficeID, AuthorizedCompanyID, AccessLevelID) VALUES (@AuthorizedOfficeID, @AuthorizedCompanyID, @AccessLevelID);
