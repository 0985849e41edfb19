-- Stand-in for the stored procedure GetDevicesByUnitModeAndDualSupport (SQLite SQL; conventions in ../../README.md).
-- Live devices of the category that run the mode (and, when asked, support dual prescriptions).
SELECT DISTINCT d.DeviceCode, d.SortOrder, d.Description FROM Device d JOIN DeviceMode m ON m.DeviceCode = d.DeviceCode
WHERE m.Mode = @Mode AND d.DeviceCategory = @DeviceCategory AND d.Deleted = 0
  AND (@DualPrescriptionSupported IS NULL OR d.DualPrescriptionSupported = 1)
ORDER BY CASE WHEN @SortBy = 'SortOrder' THEN COALESCE(d.SortOrder, 2147483647) ELSE 0 END, d.Description;
