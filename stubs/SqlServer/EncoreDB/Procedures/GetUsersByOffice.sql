-- Stand-in for the stored procedure GetUsersByOffice (SQLite SQL; conventions in ../../README.md).
SELECT u.UserID, u.UserName AS Username, p.FirstName, p.LastName, p.Registered, u.Deleted, r.RoleID
FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN PersonRole r ON r.PersonID = p.PersonID
WHERE p.OfficeID = @OfficeID AND (@Status = 'All' OR (@Status = 'Active' AND u.Deleted = 0) OR (@Status = 'Inactive' AND u.Deleted = 1))
ORDER BY u.UserID, r.RoleID;
