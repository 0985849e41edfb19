-- Stand-in for the stored procedure GetDeviceCodeByModelNumber (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT d.DeviceCode FROM DeviceModel m JOIN Device d ON d.DeviceID = m.DeviceID WHERE m.UnitModel = @ModelNumber) AS "@DeviceCode";
