-- Stand-in for the stored procedure GetPassword (SQLite SQL; conventions in ../../README.md).
SELECT Password FROM Users WHERE UserName = @Username;
