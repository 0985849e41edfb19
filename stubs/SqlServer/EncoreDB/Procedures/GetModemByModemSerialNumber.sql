-- Stand-in for the stored procedure GetModemByModemSerialNumber (SQLite SQL; conventions in ../../README.md).
SELECT m.ModemSerialNumber, m.DeviceSerialNumber, m.CompanyID, m.EncoreID, m.PatientID, m.ICCID, c.CompanyName
FROM Modem m LEFT JOIN Company c ON c.CompanyID = m.CompanyID WHERE m.ModemSerialNumber = @ModemSerialNumber ORDER BY m.ModemSerialNumber;
