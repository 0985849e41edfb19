-- Stand-in for the stored procedure GetLastCompanyID (SQLite SQL; conventions in ../../README.md).
SELECT MAX(CompanyID) AS "@CompanyID" FROM Company;
