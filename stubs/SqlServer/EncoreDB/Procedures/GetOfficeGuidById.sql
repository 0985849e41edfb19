-- Stand-in for the stored procedure GetOfficeGuidById (SQLite SQL; conventions in ../../README.md).
SELECT OfficeGUID AS "@OfficeGUID" FROM Office WHERE OfficeID = @OfficeID;
