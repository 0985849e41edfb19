-- Stand-in for the stored procedure GetCompanyIDByUsername (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username) AS "@CompanyID";
