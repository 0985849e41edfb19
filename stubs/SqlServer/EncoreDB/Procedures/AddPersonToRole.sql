-- Stand-in for the stored procedure AddPersonToRole (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PersonRole (PersonID, RoleID) VALUES (@PersonID, @roleId);
