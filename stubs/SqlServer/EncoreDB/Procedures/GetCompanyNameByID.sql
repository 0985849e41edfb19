-- Stand-in for the stored procedure GetCompanyNameByID (SQLite SQL; conventions in ../../README.md).
SELECT CompanyName AS "@CompanyName" FROM Company WHERE CompanyID = @CompanyID;
