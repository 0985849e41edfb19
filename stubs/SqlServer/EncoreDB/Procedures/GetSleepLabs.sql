-- Stand-in for the stored procedure GetSleepLabs (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeID, o.OfficeName, c.CompanyName, o.Registered, ci.City, ci.State, ci.PostalCode
FROM Office o JOIN Company c ON c.CompanyID = o.CompanyID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID
WHERE o.OfficeTypeID = @OfficeTypeID AND o.Deleted = 0 AND o.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY o.OfficeName;
