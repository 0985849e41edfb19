-- Stand-in for the stored procedure GetCountryDateTimeFormatByCompanyID (SQLite SQL; conventions in ../../README.md).
SELECT co.DateTimeFormat AS "@DateTimeFormat" FROM Company c JOIN Country co ON co.NumericCode = c.CountryID WHERE c.CompanyID = @CompanyID;
