-- Stand-in for the stored procedure IsLockedOut (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT Locked FROM Users WHERE UserName = @Username) AS "@Locked";
