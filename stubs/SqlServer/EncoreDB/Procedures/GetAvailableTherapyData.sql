-- Stand-in for the stored procedure GetAvailableTherapyData (SQLite SQL; conventions in ../../README.md).
SELECT d.InteractionID, i.InteractionTime AS InteractionDate, d.DownloadSourceID, d.FirstSessionTime, d.LastSessionTime,
    COALESCE(m.DeviceID, 0) AS "DeviceID::int", d.LastUnitModeID AS UnitModeID, d.Suspect
FROM Download d
JOIN Interaction i ON i.InteractionID = d.InteractionID
LEFT JOIN DeviceModel m ON m.UnitModel = d.UnitModel
WHERE i.PatientID = @PatientID AND i.Deleted = 0
ORDER BY i.InteractionTime DESC, d.InteractionID DESC;
