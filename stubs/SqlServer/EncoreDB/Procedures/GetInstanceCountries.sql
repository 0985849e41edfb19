-- Stand-in for the stored procedure GetInstanceCountries (SQLite SQL; conventions in ../../README.md).
SELECT NumericCode, Description, SAPCode, InstanceID FROM Country ORDER BY Description;
