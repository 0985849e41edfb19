-- Stand-in for the stored procedure GetUniqueSoldToShipTo (SQLite SQL; conventions in ../../README.md).
SELECT (WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 100000)
    SELECT i FROM n WHERE NOT EXISTS (SELECT 1 FROM Company WHERE SoldToCompanyID = substr(@SoldToSeed || CASE WHEN i = 0 THEN '' ELSE i END, 1, 10)
        AND ShipToCompanyID = substr(@ShipToSeed || CASE WHEN i = 0 THEN '' ELSE i END, 1, 10)) LIMIT 1) AS "@Suffix";
SELECT substr(@SoldToSeed || CASE WHEN @Suffix = 0 THEN '' ELSE @Suffix END, 1, 10) AS "@SoldToCompanyID",
    substr(@ShipToSeed || CASE WHEN @Suffix = 0 THEN '' ELSE @Suffix END, 1, 10) AS "@ShipToCompanyID";
