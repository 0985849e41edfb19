-- Stand-in for the stored procedure InsertRule (SQLite SQL; conventions in ../../README.md).
INSERT INTO AuthorizationRule (Description, Expression, AccessLevelID, CreatedBy) VALUES (@name, @expression, 1, @Username);
