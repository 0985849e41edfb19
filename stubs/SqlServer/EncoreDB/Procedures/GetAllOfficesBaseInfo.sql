-- Stand-in for the stored procedure GetAllOfficesBaseInfo (SQLite SQL; conventions in ../../README.md).
SELECT OfficeID, OfficeName, OfficeTypeID, Registered FROM Office
WHERE CompanyID = @CompanyID AND (@OfficeID IS NULL OR OfficeID = @OfficeID) AND (@OfficeTypeID IS NULL OR OfficeTypeID = CAST(@OfficeTypeID AS INTEGER))
    AND (@Registered IS NULL OR Registered = @Registered) AND (@Deleted IS NULL OR Deleted = @Deleted)
ORDER BY OfficeName;
