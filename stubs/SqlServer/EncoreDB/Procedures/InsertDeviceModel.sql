-- Stand-in for the stored procedure InsertDeviceModel (SQLite SQL; conventions in ../../README.md).
INSERT INTO DeviceModel (DeviceID, UnitModel, CreatedBy) VALUES (@DeviceID, @UnitModel, @UserName);
