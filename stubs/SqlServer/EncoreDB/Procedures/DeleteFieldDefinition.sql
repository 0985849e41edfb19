-- Stand-in for the stored procedure DeleteFieldDefinition (SQLite SQL; conventions in ../../README.md).
DELETE FROM FieldAvailableValue WHERE FieldDefinitionID IN (SELECT FieldDefinitionID FROM FieldDefinition WHERE CompanyID = @CompanyID AND [Key] = @Key);
DELETE FROM FieldDefinition WHERE CompanyID = @CompanyID AND [Key] = @Key;
