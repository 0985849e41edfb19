-- Stand-in for the stored procedure GetExternalOfficesByFilter (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeID, o.OfficeName, c.CompanyGUID AS CompanyGuid, c.CompanyName, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country,
    ci.WorkPhone, ci.Fax
FROM Office o JOIN Company c ON c.CompanyID = o.CompanyID JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID
WHERE o.Deleted = 0 AND o.OfficeTypeID = @OfficeTypeID AND o.CompanyID <> COALESCE((SELECT CompanyID FROM Users WHERE UserName = @Username), -1)
    AND CASE @FilterType WHEN 'City' THEN ci.City LIKE '%' || @Value || '%' WHEN 'State' THEN ci.State LIKE @Value
        WHEN 'PostalCode' THEN ci.PostalCode LIKE @Value || '%' ELSE o.OfficeName LIKE '%' || @Value || '%' END
ORDER BY o.OfficeName;
