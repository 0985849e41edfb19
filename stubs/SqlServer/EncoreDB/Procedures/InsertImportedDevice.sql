-- Stand-in for the stored procedure InsertImportedDevice (SQLite SQL; conventions in ../../README.md).
INSERT INTO ImportedDevice (CompanyID, DeviceID, DeviceCode, DeviceFile, CreatedBy) VALUES (@CompanyID, @DeviceID, @DeviceCode, @DeviceFile, @UserName);
SELECT last_insert_rowid() AS "@ImportedDeviceID";
