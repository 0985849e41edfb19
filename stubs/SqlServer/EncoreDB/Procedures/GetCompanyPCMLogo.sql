-- Stand-in for the stored procedure GetCompanyPCMLogo (SQLite SQL; conventions in ../../README.md).
SELECT CompanyPCMLogo FROM Company WHERE CompanyID = @CompanyID;
