-- Stand-in for the stored procedure GetGridSettings (SQLite SQL; conventions in ../../README.md).
SELECT Settings FROM GridSettings ORDER BY GridSettingsID;
