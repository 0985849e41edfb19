-- Stand-in for the stored procedure GetDeviceDescriptionByUnitModel (SQLite SQL; conventions in ../../README.md).
SELECT d.Description FROM DeviceModel m JOIN Device d ON d.DeviceID = m.DeviceID WHERE m.UnitModel = @UnitModel;
