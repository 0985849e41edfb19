-- Stand-in for the stored procedure GetPTDByTimeSpan (SQLite SQL; conventions in ../../README.md).
-- Downloads whose sessions overlap the days @StartTime..@EndTime.
SELECT d.InteractionID, d.DownloadSourceID, d.UnitSerial, d.UnitModel, d.DeviceFirmwareVersion, d.Suspect, d.FirstSessionTime, d.LastSessionTime,
    r.Version, r.SerializedType, r.TherapyData, COALESCE(r.CompressionTypeID, 0) AS "CompressionTypeID::tinyint"
FROM Download d
JOIN Interaction i ON i.InteractionID = d.InteractionID
JOIN EncoreWarehouse.TherapyDataRepository r ON r.InteractionID = d.InteractionID AND r.CompanyID = i.CompanyID
WHERE i.Deleted = 0 AND i.PatientID = @PatientID
    AND date(d.FirstSessionTime) <= date(@EndTime) AND date(d.LastSessionTime) >= date(@StartTime)
ORDER BY d.FirstSessionTime, d.InteractionID;
