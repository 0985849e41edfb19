-- Stand-in for the stored procedure InsertRole (SQLite SQL; conventions in ../../README.md).
INSERT INTO Role (RoleID, Description) VALUES ((SELECT COALESCE(MAX(RoleID), 0) + 1 FROM Role), @name);
