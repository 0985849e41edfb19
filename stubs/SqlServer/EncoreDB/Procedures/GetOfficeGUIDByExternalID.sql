-- Stand-in for the stored procedure GetOfficeGUIDByExternalID (SQLite SQL; conventions in ../../README.md).
SELECT OfficeGUID AS "@OfficeGUID" FROM Office WHERE CompanyID = @CompanyID AND ExternalID = @ExternalID
    AND OfficeTypeID = CAST(@OfficeTypeID AS INTEGER) AND Deleted = 0;
