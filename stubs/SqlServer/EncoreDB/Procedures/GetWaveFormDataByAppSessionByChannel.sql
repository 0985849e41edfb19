-- Stand-in for the stored procedure GetWaveFormDataByAppSessionByChannel (SQLite SQL; conventions in ../../README.md).
-- One channel of the sessions, from the patient's downloads that span the day.
SELECT w.AppSessionID, w.PeriodicChannelTypeID, w.WaveFormData, w.Version, w.SerializedType, w.CompressionTypeID
FROM EncoreWarehouse.WaveForms w
JOIN Interaction i ON i.InteractionID = w.InteractionID AND i.Deleted = 0
JOIN Download d ON d.InteractionID = w.InteractionID
WHERE w.CompanyID = @CompanyID AND i.PatientID = @PatientID AND w.AppSessionID IN (SELECT ID FROM "@AppSessions")
    AND date(d.FirstSessionTime) <= date(@DayStorageDate, '+1 day') AND date(d.LastSessionTime) >= date(@DayStorageDate) AND w.PeriodicChannelTypeID = @PeriodicChannelTypeID
ORDER BY w.AppSessionID;
