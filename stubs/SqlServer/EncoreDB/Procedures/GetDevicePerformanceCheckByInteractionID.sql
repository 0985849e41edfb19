-- Stand-in for the stored procedure GetDevicePerformanceCheckByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT InteractionTime AS "@InteractionTime", CreatedBy AS "@CreatedBy" FROM Interaction WHERE InteractionID = @InteractionID;
SELECT i.CompanyID, c.InteractionID, c.DownloadSourceID, c.CodeID, c.SequenceNumber, c.RawData, c.ObfuscatedStringData
FROM DevicePerformanceCheck c JOIN Interaction i ON i.InteractionID = c.InteractionID AND i.Deleted = 0
WHERE c.InteractionID = @InteractionID ORDER BY c.SequenceNumber, c.CodeID;
