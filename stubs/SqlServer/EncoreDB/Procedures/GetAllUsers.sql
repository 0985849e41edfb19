-- Stand-in for the stored procedure GetAllUsers (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID, u.UserName, u.Deleted, p.FirstName, p.LastName, p.Registered, r.RoleID
FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN PersonRole r ON r.PersonID = u.UserID
WHERE u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND (@Status = 'All' OR (@Status = 'Active' AND u.Deleted = 0) OR (@Status = 'Inactive' AND u.Deleted = 1))
ORDER BY u.UserID, r.RoleID;
