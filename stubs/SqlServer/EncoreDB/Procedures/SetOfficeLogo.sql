-- Stand-in for the stored procedure SetOfficeLogo (SQLite SQL; conventions in ../../README.md).
UPDATE Office SET Logo = @Logo, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE OfficeID = @OfficeID;
