-- Stand-in for the stored procedure GetUserEntityList (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID, p.FirstName, p.LastName, p.MiddleName, p.Title, o.OfficeGUID AS OfficeGuid, u.Deleted, u.ExternalID
FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.CompanyID = @CompanyId AND (@RoleID IS NULL OR EXISTS (SELECT 1 FROM PersonRole r WHERE r.PersonID = p.PersonID AND r.RoleID = @RoleID))
ORDER BY p.LastName, p.FirstName;
