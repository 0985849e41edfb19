-- Stand-in for the stored procedure IsExistingExternalIDByOfficeType (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Office WHERE CompanyID = @CompanyID AND ExternalID = @ExternalID AND OfficeTypeID = CAST(@OfficeTypeID AS INTEGER)
    AND Deleted = 0) AS "@ExistsFlag";
