-- Stand-in for the stored procedure GetLastDeviceModel (SQLite SQL; conventions in ../../README.md).
-- The patient's downloads with sessions in the range, oldest first (callers keep the last row); DeviceID is NULL for a
-- unit model that is not in the catalogue.
SELECT m.DeviceID, d.UnitModel, d.UnitSerial, d.DeviceFirmwareVersion FROM Download d
JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
LEFT JOIN DeviceModel m ON m.UnitModel = d.UnitModel
WHERE i.PatientID = @PatientID AND COALESCE(d.LastSessionTime, d.FirstSessionTime) >= @StartTime AND d.FirstSessionTime <= @EndTime
ORDER BY COALESCE(d.LastSessionTime, d.FirstSessionTime), d.InteractionID;
