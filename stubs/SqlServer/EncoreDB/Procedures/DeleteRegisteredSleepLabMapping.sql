-- Stand-in for the stored procedure DeleteRegisteredSleepLabMapping (SQLite SQL; conventions in ../../README.md).
DELETE FROM RegisteredSleepLabMapping WHERE CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND SleepLabID = @SleepLabID;
