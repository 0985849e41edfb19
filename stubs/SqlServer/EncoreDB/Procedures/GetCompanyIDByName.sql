-- Stand-in for the stored procedure GetCompanyIDByName (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Company WHERE CompanyName = @CompanyName) AS "@CompanyID";
