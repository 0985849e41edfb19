-- Stand-in for the stored procedure InsertWaveForms (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO EncoreWarehouse.WaveForms (CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID, WaveFormData, Version, SerializedType,
    CompressionTypeID)
SELECT CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID, WaveFormData, Version, SerializedType, CompressionTypeID FROM "@WaveForms";
