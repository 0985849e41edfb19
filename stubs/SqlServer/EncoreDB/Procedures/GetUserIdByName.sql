-- Stand-in for the stored procedure GetUserIdByName (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT UserID FROM Users WHERE UserName = @name) AS "@UserID", (SELECT CompanyID FROM Users WHERE UserName = @name) AS "@CompanyID";
