-- Stand-in for the stored procedure GetRolesByName (SQLite SQL; conventions in ../../README.md).
SELECT r.RoleID FROM PersonRole r JOIN Users u ON u.UserID = r.PersonID WHERE u.UserName = @Username ORDER BY r.RoleID;
