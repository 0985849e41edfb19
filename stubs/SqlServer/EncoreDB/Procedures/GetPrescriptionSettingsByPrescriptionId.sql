-- Stand-in for the stored procedure GetPrescriptionSettingsByPrescriptionId (SQLite SQL; conventions in ../../README.md).
SELECT SettingCode, DataType, Value AS "Value::nvarchar", Rank FROM vPrescriptionSetting WHERE PrescriptionID = @PrescriptionID
ORDER BY Rank, SettingCode;
