-- Stand-in for the stored procedure InsertDeviceMode (SQLite SQL; conventions in ../../README.md).
INSERT INTO DeviceMode (DeviceCode, Mode, Attribute, CreatedBy) VALUES (@DeviceCode, @Mode, @Attribute, @UserName);
