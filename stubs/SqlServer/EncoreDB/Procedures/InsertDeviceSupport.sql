-- Stand-in for the stored procedure InsertDeviceSupport (SQLite SQL; conventions in ../../README.md).
INSERT INTO DeviceSupport (DeviceID, DeviceSupportType) VALUES (@DeviceID, @DeviceSupportType);
