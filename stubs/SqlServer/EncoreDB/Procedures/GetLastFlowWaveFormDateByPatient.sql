-- Stand-in for the stored procedure GetLastFlowWaveFormDateByPatient (SQLite SQL; conventions in ../../README.md).
-- The end of the latest download with a flow channel (PeriodicChannelTypes.Flow = 1).
SELECT MAX(d.LastSessionTime) AS "@LastWaveFormDate"
FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
WHERE i.PatientID = @PatientId AND EXISTS (SELECT 1 FROM EncoreWarehouse.WaveForms w WHERE w.InteractionID = d.InteractionID AND w.PeriodicChannelTypeID = 1);
