-- Stand-in for the stored procedure IsOximetryDataAvailableForPatient (SQLite SQL; conventions in ../../README.md).
-- Oximetry data is a SpO2 waveform channel (PeriodicChannelTypes.SpO2 = 4) in one of the patient's downloads.
SELECT EXISTS (SELECT 1 FROM EncoreWarehouse.WaveForms w JOIN Interaction i ON i.InteractionID = w.InteractionID
               WHERE i.PatientID = @PatientID AND i.Deleted = 0 AND w.PeriodicChannelTypeID = 4) AS "@isOximetryAvailable";
