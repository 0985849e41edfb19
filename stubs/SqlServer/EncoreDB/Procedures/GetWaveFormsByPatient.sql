-- Stand-in for the stored procedure GetWaveFormsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT w.CompanyID, w.InteractionID, w.AppSessionID, w.WaveFormData, w.Version, w.SerializedType, w.CompressionTypeID, w.PeriodicChannelTypeID
FROM EncoreWarehouse.WaveForms w JOIN Interaction i ON i.InteractionID = w.InteractionID
WHERE i.PatientID = @PatientID
ORDER BY w.InteractionID, w.AppSessionID, w.PeriodicChannelTypeID;
