-- Stand-in for the stored procedure GetOfficeIdByPerson (SQLite SQL; conventions in ../../README.md).
SELECT OfficeID AS "@OfficeId" FROM Person WHERE PersonID = @PersonId;
