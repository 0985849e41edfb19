-- Stand-in for the stored procedure GetDeviceEnabledInformation (SQLite SQL; conventions in ../../README.md).
-- A device is enabled for a company unless the company has switched it off.
SELECT d.DeviceID AS "@DeviceID", d.Deleted AS "@Deleted", COALESCE(c.Enabled, 1) AS "@Enabled" FROM Device d
LEFT JOIN CompanyDevice c ON c.DeviceID = d.DeviceID AND c.CompanyID = @CompanyID WHERE d.DeviceCode = @DeviceCode;
