-- Stand-in for the stored procedure GetUserLoginInformation (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID AS "@UserID", u.CompanyID AS "@CompanyID", c.CompanyTypeID AS "@CompanyTypeID", o.OfficeTypeID AS "@OfficeTypeID",
    u.PatientAccessFilter AS "@PatientAccessFilter", p.PersonGUID AS "@PersonGUID", u.Password AS "@Password", u.Locked AS "@Locked",
    u.PasswordExpirationDays AS "@PasswordExpirationDays", u.LastPasswordChange AS "@LastPasswordChange", o.OfficeID AS "@OfficeID",
    oc.Country AS "@OfficeCountry", u.Deleted AS "@Deleted", c.CountryID AS "@CompanyCountryID"
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN Company c ON c.CompanyID = u.CompanyID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
LEFT JOIN ContactInformation oc ON oc.ContactInformationID = o.ContactInformationID
WHERE u.UserName = @Username;
SELECT r.RoleID FROM PersonRole r WHERE r.PersonID = @UserID ORDER BY r.RoleID;
