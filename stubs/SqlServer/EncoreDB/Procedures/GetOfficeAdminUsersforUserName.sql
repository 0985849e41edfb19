-- Stand-in for the stored procedure GetOfficeAdminUsersforUserName (SQLite SQL; conventions in ../../README.md).
SELECT u.UserName FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN PersonRole r ON r.PersonID = u.UserID AND r.RoleID = 5
WHERE p.OfficeID = (SELECT p2.OfficeID FROM Users u2 JOIN Person p2 ON p2.PersonID = u2.UserID WHERE u2.UserName = @userName) AND u.Deleted = 0
ORDER BY u.UserName;
