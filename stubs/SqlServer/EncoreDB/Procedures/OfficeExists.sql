-- Stand-in for the stored procedure OfficeExists (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "@OfficeExists" FROM Office WHERE OfficeGUID = @OfficeGuid;
