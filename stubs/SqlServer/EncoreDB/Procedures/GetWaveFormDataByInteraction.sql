-- Stand-in for the stored procedure GetWaveFormDataByInteraction (SQLite SQL; conventions in ../../README.md).
SELECT w.AppSessionID, w.PeriodicChannelTypeID, w.WaveFormData, w.Version, w.SerializedType, w.CompressionTypeID
FROM EncoreWarehouse.WaveForms w
JOIN Interaction i ON i.InteractionID = w.InteractionID AND i.Deleted = 0
WHERE w.InteractionID = @InteractionID AND w.AppSessionID IN (SELECT ID FROM "@AppSessions")
ORDER BY w.AppSessionID, w.PeriodicChannelTypeID;
