-- Stand-in for the stored procedure UpdateWaveForms (SQLite SQL; conventions in ../../README.md).
UPDATE EncoreWarehouse.WaveForms SET
    WaveFormData = (SELECT t.WaveFormData FROM "@WaveForms" t WHERE t.CompanyID = WaveForms.CompanyID AND t.InteractionID = WaveForms.InteractionID
        AND t.AppSessionID = WaveForms.AppSessionID AND t.PeriodicChannelTypeID = WaveForms.PeriodicChannelTypeID),
    Version = (SELECT t.Version FROM "@WaveForms" t WHERE t.CompanyID = WaveForms.CompanyID AND t.InteractionID = WaveForms.InteractionID
        AND t.AppSessionID = WaveForms.AppSessionID AND t.PeriodicChannelTypeID = WaveForms.PeriodicChannelTypeID),
    SerializedType = (SELECT t.SerializedType FROM "@WaveForms" t WHERE t.CompanyID = WaveForms.CompanyID AND t.InteractionID = WaveForms.InteractionID
        AND t.AppSessionID = WaveForms.AppSessionID AND t.PeriodicChannelTypeID = WaveForms.PeriodicChannelTypeID),
    CompressionTypeID = (SELECT t.CompressionTypeID FROM "@WaveForms" t WHERE t.CompanyID = WaveForms.CompanyID AND t.InteractionID = WaveForms.InteractionID
        AND t.AppSessionID = WaveForms.AppSessionID AND t.PeriodicChannelTypeID = WaveForms.PeriodicChannelTypeID)
WHERE EXISTS (SELECT 1 FROM "@WaveForms" t WHERE t.CompanyID = WaveForms.CompanyID AND t.InteractionID = WaveForms.InteractionID
    AND t.AppSessionID = WaveForms.AppSessionID AND t.PeriodicChannelTypeID = WaveForms.PeriodicChannelTypeID);
