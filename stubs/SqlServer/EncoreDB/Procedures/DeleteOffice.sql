-- Stand-in for the stored procedure DeleteOffice (SQLite SQL; conventions in ../../README.md).
UPDATE Office SET Deleted = 1, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE OfficeID = @OfficeID;
