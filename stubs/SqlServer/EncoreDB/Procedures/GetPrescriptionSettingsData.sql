-- Stand-in for the stored procedure GetPrescriptionSettingsData (SQLite SQL; conventions in ../../README.md).
-- Values of every type come back as text.
SELECT PrescriptionSettingsDefinitionID, CAST(Value AS TEXT) AS "Value::nvarchar" FROM PrescriptionSettingsInt WHERE PrescriptionID = @PrescriptionID
UNION ALL SELECT PrescriptionSettingsDefinitionID, CAST(Value AS TEXT) FROM PrescriptionSettingsDecimal WHERE PrescriptionID = @PrescriptionID
UNION ALL SELECT PrescriptionSettingsDefinitionID, Value FROM PrescriptionSettingsString WHERE PrescriptionID = @PrescriptionID;
