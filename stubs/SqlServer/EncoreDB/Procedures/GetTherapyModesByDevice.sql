-- Stand-in for the stored procedure GetTherapyModesByDevice (SQLite SQL; conventions in ../../README.md).
SELECT u.UnitModeID, u.Description FROM Device d JOIN DeviceMode m ON m.DeviceCode = d.DeviceCode
JOIN UnitMode u ON u.Mode = m.Mode AND COALESCE(u.Attribute, '') = COALESCE(m.Attribute, '')
WHERE d.DeviceID = @DeviceID ORDER BY u.UnitModeID;
