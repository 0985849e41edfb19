-- Stand-in for the stored procedure GetOfficeEntityList (SQLite SQL; conventions in ../../README.md).
SELECT OfficeGUID, OfficeName, OfficeTypeID, Deleted, ExternalID FROM Office WHERE CompanyID = @CompanyId ORDER BY OfficeName;
