-- Stand-in for the stored procedure SR.GetOfficesInCompanyCount (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "Count::int" FROM Office WHERE CompanyID = @CompanyID AND Deleted = 0 AND OfficeGUID IN (SELECT ID FROM "@OfficeIDs");
