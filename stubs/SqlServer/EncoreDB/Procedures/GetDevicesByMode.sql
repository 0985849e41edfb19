-- Stand-in for the stored procedure GetDevicesByMode (SQLite SQL; conventions in ../../README.md).
SELECT d.DeviceID, d.Description FROM UnitMode u JOIN DeviceMode m ON m.Mode = u.Mode AND COALESCE(m.Attribute, '') = COALESCE(u.Attribute, '')
JOIN Device d ON d.DeviceCode = m.DeviceCode
WHERE u.UnitModeID = @UnitModeID AND d.Deleted = 0 ORDER BY d.Description;
