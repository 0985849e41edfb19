-- Stand-in for the stored procedure GetPasswordLastChangedByUser (SQLite SQL; conventions in ../../README.md).
SELECT LastPasswordChange FROM Users WHERE UserName = @Username;
