-- Stand-in for the stored procedure GetDeviceDefinition (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT DeviceDefinition FROM Device WHERE DeviceCode = @DeviceCode) AS "@DeviceDefinition";
