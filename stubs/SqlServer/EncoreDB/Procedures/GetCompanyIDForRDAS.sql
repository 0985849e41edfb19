-- Stand-in for the stored procedure GetCompanyIDForRDAS (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Modem WHERE ModemSerialNumber = @ModemSerial OR DeviceSerialNumber = @ModemSerial LIMIT 1) AS "@CompanyID";
