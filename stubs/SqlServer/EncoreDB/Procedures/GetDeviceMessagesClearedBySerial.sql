-- Stand-in for the stored procedure GetDeviceMessagesClearedBySerial (SQLite SQL; conventions in ../../README.md).
-- The latest device-message-cleared interaction (type 28) recorded for the device.
SELECT (SELECT MAX(i.InteractionTime) FROM Interaction i JOIN Download d ON d.InteractionID = i.InteractionID
        WHERE i.InteractionTypeID = 28 AND i.Deleted = 0 AND d.UnitSerial = @DeviceSerial) AS "@LastTimeStamp";
