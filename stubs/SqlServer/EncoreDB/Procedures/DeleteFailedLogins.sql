-- Stand-in for the stored procedure DeleteFailedLogins (SQLite SQL; conventions in ../../README.md).
DELETE FROM FailedLogin WHERE UserName = @Username;
