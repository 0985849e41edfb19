-- Stand-in for the stored procedure GetDeviceIDByDeviceCode (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT DeviceID FROM Device WHERE DeviceCode = @DeviceCode) AS "@DeviceID";
