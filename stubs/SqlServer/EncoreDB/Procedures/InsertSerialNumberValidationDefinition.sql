-- Stand-in for the stored procedure InsertSerialNumberValidationDefinition (SQLite SQL; conventions in ../../README.md).
INSERT INTO SerialNumberValidationDefinition (SerialNumberType, SerialNumberValidationDefinition) VALUES (@SerialNumberType, @SerialNumberValidatorDefinition);
SELECT last_insert_rowid() AS "@SerialNumberValidationDefinitionID";
