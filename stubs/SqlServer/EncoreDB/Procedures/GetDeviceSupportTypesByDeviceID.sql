-- Stand-in for the stored procedure GetDeviceSupportTypesByDeviceID (SQLite SQL; conventions in ../../README.md).
SELECT t.DeviceSupportTypeID, t.Description FROM DeviceSupport s JOIN DeviceSupportType t ON t.Description = s.DeviceSupportType
WHERE s.DeviceID = @DeviceID ORDER BY t.DeviceSupportTypeID;
