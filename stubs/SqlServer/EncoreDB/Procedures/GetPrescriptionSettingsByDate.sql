-- Stand-in for the stored procedure GetPrescriptionSettingsByDate (SQLite SQL; conventions in ../../README.md).
-- The settings of the patient's device prescription in force at the date (the latest issued on or before it).
SELECT s.SettingCode, s.DataType, s.Value AS "Value::nvarchar", s.Rank FROM vPrescriptionSetting s
WHERE s.PrescriptionID = (SELECT PrescriptionId FROM vDevicePrescription WHERE PatientID = @PatientID AND InteractionTime <= @PrescriptionDate
                          AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) ORDER BY InteractionTime DESC, PrescriptionId DESC LIMIT 1)
ORDER BY s.Rank, s.SettingCode;
