-- Stand-in for the stored procedure SearchCompaniesByUserName (SQLite SQL; conventions in ../../README.md).
SELECT c.CompanyID, c.CompanyID AS CompanyId, c.CompanyGUID AS CompanyGuid, c.CompanyName, c.CompanyTypeID, c.SoldToCompanyID, c.ShipToCompanyID, c.CsrID,
    c.Deleted, c.SetupComplete, c.CountryID, c.ResupplyEnabled, c.SleepMapperEnabled, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.Country, ci.WorkPhone
FROM Company c LEFT JOIN ContactInformation ci ON ci.ContactInformationID = c.ContactInformationID
WHERE c.CompanyID IN (SELECT CompanyID FROM Users WHERE UserName LIKE '%' || @UserName || '%') ORDER BY c.CompanyName;
