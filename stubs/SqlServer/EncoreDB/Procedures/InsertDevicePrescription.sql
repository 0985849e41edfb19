-- Stand-in for the stored procedure InsertDevicePrescription (SQLite SQL; conventions in ../../README.md).
-- @DevicePrescription dbo.udtDevicePrescription READONLY
-- A prescription interaction (type 4), the prescription of the device in the mode of rank 1, one settings row per rank and
-- each value in the table of its type (INT and BOOL: Int, FLOAT: Decimal, STRING: String).
SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username) AS "@CompanyID";
SELECT CASE WHEN (SELECT DeviceID FROM Device WHERE DeviceCode = @DeviceCode) IS NULL THEN 'Unknown device code ' || @DeviceCode END AS "@ERROR";
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (COALESCE(lower(@InteractionGUID), NEWID()), @CompanyID, @PatientID, 4, COALESCE(@IssuedOn, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO Prescriptions (InteractionID, CompanyID, PrescriptionTypeID, DeviceID, UnitModeID, SerialNumber, Comments, PrescribedBy, CheckSum,
    UnitModelNumber, CircuitTypeID, PrescriptionStateID, Valid, DownloadInteractionID)
SELECT @InteractionID, @CompanyID, 1, (SELECT DeviceID FROM Device WHERE DeviceCode = @DeviceCode),
    (SELECT u.UnitModeID FROM "@DevicePrescription" t JOIN UnitMode u ON u.Mode = t.Mode AND COALESCE(u.Attribute, '') = COALESCE(t.Attribute, '')
     WHERE t.Rank = 1 LIMIT 1),
    @SerialNumber, @Comments, @PrescribedBy, @CheckSum, @UnitModelNumber, (SELECT CircuitTypeID FROM CircuitType WHERE Description = @CircuitType),
    @PrescriptionStateID, COALESCE(@Valid, 1), @DownloadInteractionID;
SELECT last_insert_rowid() AS "@PrescriptionID";
INSERT INTO PrescriptionSettings (PrescriptionID, UnitModeID, Rank)
SELECT DISTINCT @PrescriptionID, u.UnitModeID, t.Rank FROM "@DevicePrescription" t
LEFT JOIN UnitMode u ON u.Mode = t.Mode AND COALESCE(u.Attribute, '') = COALESCE(t.Attribute, '');
INSERT INTO PrescriptionSettingsInt (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value)
SELECT s.PrescriptionSettingsID, @PrescriptionID, d.PrescriptionSettingsDefinitionID, t.SettingValueInt FROM "@DevicePrescription" t
JOIN PrescriptionSettings s ON s.PrescriptionID = @PrescriptionID AND s.Rank = t.Rank
JOIN PrescriptionSettingsDefinition d ON d.SettingCode = t.SettingCode WHERE t.SettingDataType IN ('INT', 'BOOL');
INSERT INTO PrescriptionSettingsDecimal (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value)
SELECT s.PrescriptionSettingsID, @PrescriptionID, d.PrescriptionSettingsDefinitionID, t.SettingValueFloat FROM "@DevicePrescription" t
JOIN PrescriptionSettings s ON s.PrescriptionID = @PrescriptionID AND s.Rank = t.Rank
JOIN PrescriptionSettingsDefinition d ON d.SettingCode = t.SettingCode WHERE t.SettingDataType = 'FLOAT';
INSERT INTO PrescriptionSettingsString (PrescriptionSettingsID, PrescriptionID, PrescriptionSettingsDefinitionID, Value)
SELECT s.PrescriptionSettingsID, @PrescriptionID, d.PrescriptionSettingsDefinitionID, t.SettingValueString FROM "@DevicePrescription" t
JOIN PrescriptionSettings s ON s.PrescriptionID = @PrescriptionID AND s.Rank = t.Rank
JOIN PrescriptionSettingsDefinition d ON d.SettingCode = t.SettingCode WHERE t.SettingDataType = 'STRING';
SELECT InteractionGUID AS "@InteractionGUIDout" FROM Interaction WHERE InteractionID = @InteractionID;
