-- Stand-in for the stored procedure GetGridColumnSettings (SQLite SQL; conventions in ../../README.md).
SELECT ColumnSettings FROM GridColumnSettings ORDER BY GridColumnSettingsID;
