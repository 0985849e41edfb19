-- Stand-in for the stored procedure GetSerialNumberValidationDefinition (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT SerialNumberValidationDefinition FROM SerialNumberValidationDefinition
        WHERE SerialNumberType = @SerialNumberType) AS "@SerialNumberValidationDefinition";
