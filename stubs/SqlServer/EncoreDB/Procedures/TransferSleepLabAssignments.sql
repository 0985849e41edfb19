-- Stand-in for the stored procedure TransferSleepLabAssignments (SQLite SQL; conventions in ../../README.md).
UPDATE Patient SET SleepLabID = @toSleepLabId WHERE SleepLabID = @fromSleepLabId AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
