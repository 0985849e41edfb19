-- Stand-in for the stored procedure GetAllRoles (SQLite SQL; conventions in ../../README.md).
SELECT RoleID, Description FROM Role ORDER BY RoleID;
