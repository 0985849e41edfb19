-- Stand-in for the stored procedure InsertRegisteredSleepLabMapping (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO RegisteredSleepLabMapping (CompanyID, SleepLabID, CreatedBy) SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username), @SleepLabID, @Username;
