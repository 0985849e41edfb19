-- Stand-in for the stored procedure GetAdminUsersforCompany (SQLite SQL; conventions in ../../README.md).
SELECT u.UserName FROM Users u JOIN PersonRole r ON r.PersonID = u.UserID AND r.RoleID = 6
WHERE u.CompanyID = @companyID AND u.Deleted = 0 ORDER BY u.UserName;
