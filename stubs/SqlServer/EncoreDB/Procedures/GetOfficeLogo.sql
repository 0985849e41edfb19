-- Stand-in for the stored procedure GetOfficeLogo (SQLite SQL; conventions in ../../README.md).
SELECT Logo FROM Office WHERE OfficeID = @OfficeID;
