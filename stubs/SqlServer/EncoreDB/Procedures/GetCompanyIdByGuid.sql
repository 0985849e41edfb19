-- Stand-in for the stored procedure GetCompanyIdByGuid (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID AS "@CompanyID" FROM Company WHERE CompanyGUID = @CompanyGuid;
