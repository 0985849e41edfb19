-- Stand-in for the stored procedure GetCompanyGridViewDefault (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE((SELECT ViewID FROM CompanyGridViewDefault WHERE CompanyID = @companyID AND GridID = @gridID), 0) AS "@viewID";
