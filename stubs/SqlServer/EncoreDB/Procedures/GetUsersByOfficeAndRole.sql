-- Stand-in for the stored procedure GetUsersByOfficeAndRole (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID, u.UserName, u.Deleted, p.FirstName, p.LastName, p.Registered, r.RoleID
FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN PersonRole r ON r.PersonID = u.UserID
WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND (@OfficeID IS NULL OR p.OfficeID = @OfficeID)
    AND (@RoleID IS NULL OR u.UserID IN (SELECT PersonID FROM PersonRole WHERE RoleID = @RoleID))
ORDER BY u.UserID, r.RoleID;
