-- Stand-in for the stored procedure GetOfficeTypeByOfficeID (SQLite SQL; conventions in ../../README.md).
SELECT OfficeTypeID AS "@OfficeTypeID" FROM Office WHERE OfficeID = @OfficeID;
