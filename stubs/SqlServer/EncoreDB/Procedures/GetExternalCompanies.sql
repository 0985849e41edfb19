-- Stand-in for the stored procedure GetExternalCompanies (SQLite SQL; conventions in ../../README.md).
CREATE TEMP TABLE "#Categories" (Name NVARCHAR(20));
INSERT INTO "#Categories" VALUES ('CompanyName'), ('City'), ('State'), ('PostalCode');
SELECT c.CompanyID, c.CompanyGUID AS CompanyGuid, c.CompanyName, c.CompanyTypeID, c.SetupComplete, ci.Address1, ci.Address2, ci.City, ci.State,
    ci.PostalCode, ci.Country, ci.WorkPhone, k.Name AS SearchCategory
FROM Company c LEFT JOIN ContactInformation ci ON ci.ContactInformationID = c.ContactInformationID JOIN "#Categories" k
WHERE c.Deleted = 0 AND c.CompanyID <> COALESCE((SELECT CompanyID FROM Users WHERE UserName = @Username), -1)
    AND ((k.Name = 'CompanyName' AND c.CompanyName LIKE '%' || @Value || '%') OR (k.Name = 'City' AND ci.City LIKE '%' || @Value || '%')
        OR (k.Name = 'State' AND ci.State LIKE @Value) OR (k.Name = 'PostalCode' AND ci.PostalCode LIKE @Value || '%'))
ORDER BY c.CompanyName, c.CompanyID, k.Name;
DROP TABLE "#Categories";
