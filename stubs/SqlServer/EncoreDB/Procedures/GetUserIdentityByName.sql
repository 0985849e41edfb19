-- Stand-in for the stored procedure GetUserIdentityByName (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID AS "@UserID", u.Password AS "@Password", c.CompanyID AS "@CompanyID", c.CompanyTypeID AS "@CompanyTypeID", o.OfficeTypeID AS "@OfficeTypeID", u.PatientAccessFilter AS "@PatientAccessFilter",
    p.PersonGUID AS "@PersonGUID", c.CountryID AS "@CompanyCountryID"
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN Company c ON c.CompanyID = u.CompanyID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.UserName = @Username;
