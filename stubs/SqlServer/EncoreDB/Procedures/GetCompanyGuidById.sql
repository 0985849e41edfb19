-- Stand-in for the stored procedure GetCompanyGuidById (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyGUID FROM Company WHERE CompanyID = @CompanyID) AS "@CompanyGUID";
