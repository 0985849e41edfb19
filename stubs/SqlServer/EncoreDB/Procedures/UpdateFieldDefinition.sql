-- Stand-in for the stored procedure UpdateFieldDefinition (SQLite SQL; conventions in ../../README.md).
SELECT FieldDefinitionID AS "@FieldDefinitionID" FROM FieldDefinition WHERE [Key] = @Key;
SELECT CASE WHEN @FieldDefinitionID IS NULL THEN 'No field definition ' || @Key END AS "@ERROR";
UPDATE FieldDefinition SET DefaultValue = @DefaultValue, Label = @Label, MaximumLength = @MaximumLength, MinimumLength = @MinimumLength,
    RequiredValue = @RequiredValue WHERE FieldDefinitionID = @FieldDefinitionID;
DELETE FROM FieldAvailableValue WHERE FieldDefinitionID = @FieldDefinitionID;
INSERT INTO FieldAvailableValue (FieldDefinitionID, Value) SELECT @FieldDefinitionID, Expression FROM "@AvailableVals";
