-- Stand-in for the stored procedure UpdateCompany (SQLite SQL; conventions in ../../README.md).
-- A caller that sends no company renames the user's company.
SELECT COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)) AS "@CompanyID";
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Company WHERE CompanyID = @CompanyID) THEN 'No company ' || COALESCE(@CompanyID, 'NULL') END AS "@ERROR";
UPDATE Company SET CompanyName = COALESCE(@CompanyName, CompanyName), CompanyName2 = CASE WHEN @CompanyName2__sent THEN @CompanyName2 ELSE CompanyName2 END, CompanyTypeID = COALESCE(@CompanyTypeID, CompanyTypeID),
    SoldToCompanyID = COALESCE(@SoldToCompanyID, SoldToCompanyID), ShipToCompanyID = COALESCE(@ShipToCompanyID, ShipToCompanyID),
    CountryID = COALESCE(@CountryNumericCode, CountryID), Deleted = COALESCE(@Deleted, Deleted)
WHERE CompanyID = @CompanyID;
