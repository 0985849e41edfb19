-- Stand-in for the stored procedure GetPatientDeviceCapabilites (SQLite SQL; conventions in ../../README.md).
-- The trial capabilities last reported by the device of that code that the patient's latest download came from.
SELECT s.AutoBiLevelTrialCapable AS "@AutoBiLevelTrialCapable", s.BiLevelTrialCapable AS "@BiLevelTrialCapable", s.AutoTrialCapable AS "@AutoTrialCapable",
    s.CPAPCheckCapable AS "@CPAPCheckCapable", s.GPAPCapable AS "@GPAPCapable"
FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
JOIN DeviceModel m ON m.UnitModel = d.UnitModel JOIN Device v ON v.DeviceID = m.DeviceID AND v.DeviceCode = @DeviceCode
JOIN DeviceStatus s ON s.SerialNumber = d.UnitSerial
WHERE i.PatientID = @PatientID ORDER BY d.LastSessionTime DESC LIMIT 1;
