-- Stand-in for the stored procedure GetUserMappingByExternalID (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID AS "@UserGUID", u.UserID AS "@UserID", u.UserName AS "@userName"
FROM Users u JOIN Person p ON p.PersonID = u.UserID WHERE u.CompanyID = @CompanyID AND u.ExternalID = @ExternalID;
