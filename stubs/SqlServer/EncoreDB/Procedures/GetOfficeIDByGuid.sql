-- Stand-in for the stored procedure GetOfficeIDByGuid (SQLite SQL; conventions in ../../README.md).
SELECT OfficeID AS "@OfficeID" FROM Office WHERE OfficeGUID = @OfficeGUID AND CompanyID = @CompanyID;
