-- Stand-in for the stored procedure LockUserAccount (SQLite SQL; conventions in ../../README.md).
UPDATE Users SET Locked = @Locked WHERE UserName = @Username;
