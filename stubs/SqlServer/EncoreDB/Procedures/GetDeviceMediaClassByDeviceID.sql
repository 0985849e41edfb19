-- Stand-in for the stored procedure GetDeviceMediaClassByDeviceID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT DeviceMediaClassID FROM Device WHERE DeviceID = @DeviceID) AS "@DeviceMediaClassID";
