-- Stand-in for the stored procedure GetDeviceSupportTypesByDeviceCode (SQLite SQL; conventions in ../../README.md).
SELECT t.DeviceSupportTypeID, t.Description FROM Device d JOIN DeviceSupport s ON s.DeviceID = d.DeviceID
JOIN DeviceSupportType t ON t.Description = s.DeviceSupportType
WHERE d.DeviceCode = @DeviceCode ORDER BY t.DeviceSupportTypeID;
