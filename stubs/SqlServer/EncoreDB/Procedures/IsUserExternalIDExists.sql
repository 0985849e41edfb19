-- Stand-in for the stored procedure IsUserExternalIDExists (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Users WHERE CompanyID = @CompanyID AND ExternalID = @ExternalID) AS "@ExistsFlag";
