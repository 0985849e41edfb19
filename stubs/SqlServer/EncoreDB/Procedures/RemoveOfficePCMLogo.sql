-- Stand-in for the stored procedure RemoveOfficePCMLogo (SQLite SQL; conventions in ../../README.md).
UPDATE Office SET PCMLogo = NULL WHERE OfficeID = @OfficeID;
