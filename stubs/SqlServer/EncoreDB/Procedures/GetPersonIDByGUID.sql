-- Stand-in for the stored procedure GetPersonIDByGUID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PersonID FROM Person WHERE PersonGUID = @PersonGUID) AS "@PersonID";
