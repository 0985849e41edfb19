-- Stand-in for the stored procedure SetOfficePCMLogo (SQLite SQL; conventions in ../../README.md).
UPDATE Office SET PCMLogo = @PCMLogo WHERE OfficeID = @OfficeID;
