-- Stand-in for the stored procedure RemovePersonRoles (SQLite SQL; conventions in ../../README.md).
DELETE FROM PersonRole WHERE PersonID = @PersonID;
