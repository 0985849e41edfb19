-- Stand-in for the stored procedure GetCurrentDatabaseVersion (SQLite SQL; conventions in ../../README.md).
SELECT Version FROM DatabaseVersion ORDER BY DateApplied DESC LIMIT 1;
