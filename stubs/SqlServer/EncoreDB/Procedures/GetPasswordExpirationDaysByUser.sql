-- Stand-in for the stored procedure GetPasswordExpirationDaysByUser (SQLite SQL; conventions in ../../README.md).
SELECT PasswordExpirationDays FROM Users WHERE UserName = @Username;
