-- Stand-in for the stored procedure IsCompany (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE((SELECT CASE WHEN Deleted = 1 THEN 0 ELSE 1 END FROM Company WHERE SoldToCompanyID = @SoldToCompanyID AND ShipToCompanyID = @ShipToCompanyID), -1) AS "@result";
