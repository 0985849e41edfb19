-- Stand-in for the stored procedure IsCompanyActive (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT Deleted FROM Company WHERE CompanyID = @CompanyID) AS "@Deleted";
