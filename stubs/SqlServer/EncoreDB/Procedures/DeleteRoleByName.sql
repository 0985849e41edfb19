-- Stand-in for the stored procedure DeleteRoleByName (SQLite SQL; conventions in ../../README.md).
DELETE FROM PersonRole WHERE RoleID = (SELECT RoleID FROM Role WHERE Description = @name);
DELETE FROM Role WHERE Description = @name;
