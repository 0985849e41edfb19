-- Stand-in for the stored procedure GetOfficePCMLogo (SQLite SQL; conventions in ../../README.md).
SELECT PCMLogo FROM Office WHERE OfficeID = @OfficeID;
