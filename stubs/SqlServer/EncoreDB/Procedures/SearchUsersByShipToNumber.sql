-- Stand-in for the stored procedure SearchUsersByShipToNumber (SQLite SQL; conventions in ../../README.md).
SELECT DISTINCT u.UserName FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
LEFT JOIN Company c ON c.CompanyID = u.CompanyID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID
WHERE c.ShipToCompanyID LIKE @shipToNumber || '%' ORDER BY u.UserName;
