-- Stand-in for the stored procedure GetFieldDefinitionsByCompany (SQLite SQL; conventions in ../../README.md).
SELECT FieldDefinitionID, FieldNamespaceID, Label, ValueColumn, [Key] FROM FieldDefinition WHERE CompanyID = @CompanyID ORDER BY FieldNamespaceID, ValueColumn;
