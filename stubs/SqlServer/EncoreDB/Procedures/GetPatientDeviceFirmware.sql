-- Stand-in for the stored procedure GetPatientDeviceFirmware (SQLite SQL; conventions in ../../README.md).
-- The firmware of the patient's latest download from a device of that code (@ComapnyID: the procedure's own spelling).
SELECT (SELECT d.DeviceFirmwareVersion FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
        JOIN DeviceModel m ON m.UnitModel = d.UnitModel JOIN Device v ON v.DeviceID = m.DeviceID AND v.DeviceCode = @DeviceCode
        WHERE i.PatientID = @PatientID AND (@ComapnyID IS NULL OR @ComapnyID = 0 OR i.CompanyID = @ComapnyID)
        ORDER BY d.LastSessionTime DESC LIMIT 1) AS "@FirmwareVersion";
