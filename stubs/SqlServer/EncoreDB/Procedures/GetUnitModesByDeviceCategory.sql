-- Stand-in for the stored procedure GetUnitModesByDeviceCategory (SQLite SQL; conventions in ../../README.md).
SELECT DISTINCT m.Mode FROM Device d JOIN DeviceMode m ON m.DeviceCode = d.DeviceCode WHERE d.DeviceCategory = @Category AND d.Deleted = 0 ORDER BY m.Mode;
