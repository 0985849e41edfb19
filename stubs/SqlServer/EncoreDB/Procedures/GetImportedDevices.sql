-- Stand-in for the stored procedure GetImportedDevices (SQLite SQL; conventions in ../../README.md).
SELECT ImportedDeviceID, CompanyID, DeviceID, DeviceCode, DeviceFile FROM ImportedDevice
WHERE @CompanyID IS NULL OR CompanyID = @CompanyID ORDER BY ImportedDeviceID;
