-- Stand-in for the stored procedure DatabaseTableExists (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN EXISTS (SELECT 1 FROM sqlite_master WHERE type IN ('table', 'view') AND name = @tableName COLLATE NOCASE) THEN 1 ELSE 0 END AS "@databaseTableExists";
