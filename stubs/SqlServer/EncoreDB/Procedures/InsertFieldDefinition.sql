-- Stand-in for the stored procedure InsertFieldDefinition (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT MIN(n) FROM (SELECT 1 AS n UNION SELECT 2 UNION SELECT 3 UNION SELECT 4 UNION SELECT 5)
        WHERE n NOT IN (SELECT ValueColumn FROM FieldDefinition WHERE CompanyID = @CompanyID AND FieldNamespaceID = @FieldNameSpaceID)) AS "@ValueColumn";
SELECT CASE WHEN @ValueColumn IS NULL THEN 'All five fields are in use' END AS "@ERROR";
INSERT INTO FieldDefinition (CompanyID, FieldNamespaceID, Label, ValueColumn, [Key], DefaultValue, MaximumLength, MinimumLength, RequiredValue)
VALUES (@CompanyID, @FieldNameSpaceID, @Label, @ValueColumn, NEWID(), @DefaultValue, @MaximumLength, @MinimumLength, @RequiredValue);
SELECT last_insert_rowid() AS "@FieldDefinitionID";
INSERT INTO FieldAvailableValue (FieldDefinitionID, Value) SELECT @FieldDefinitionID, Expression FROM "@AvailableVals";
