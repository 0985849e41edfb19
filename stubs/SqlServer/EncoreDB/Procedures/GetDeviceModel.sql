-- Stand-in for the stored procedure GetDeviceModel (SQLite SQL; conventions in ../../README.md).
SELECT m.DeviceID, d.UnitModel, d.UnitSerial, d.DeviceFirmwareVersion FROM Download d LEFT JOIN DeviceModel m ON m.UnitModel = d.UnitModel
WHERE d.InteractionID = @InteractionID;
