-- Stand-in for the stored procedure GetUserIdentityById (SQLite SQL; conventions in ../../README.md).
SELECT u.UserName AS "@Username", u.Password AS "@Password", c.CompanyID AS "@CompanyID", c.CompanyTypeID AS "@CompanyTypeID", o.OfficeTypeID AS "@OfficeTypeID", u.PatientAccessFilter AS "@PatientAccessFilter",
    p.PersonGUID AS "@PersonGUID"
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN Company c ON c.CompanyID = u.CompanyID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.UserID = @UserID;
