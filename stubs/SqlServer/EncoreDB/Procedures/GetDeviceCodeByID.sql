-- Stand-in for the stored procedure GetDeviceCodeByID (SQLite SQL; conventions in ../../README.md).
SELECT DeviceCode FROM Device WHERE DeviceID = @DeviceID;
