-- Stand-in for the stored procedure PersonExists (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "@PersonExists" FROM Person WHERE PersonGUID = @PersonGuid;
