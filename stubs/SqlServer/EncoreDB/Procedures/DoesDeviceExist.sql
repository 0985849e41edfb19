-- Stand-in for the stored procedure DoesDeviceExist (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT DeviceID FROM Device WHERE DeviceCode = @DeviceCode) AS "@DeviceID";
