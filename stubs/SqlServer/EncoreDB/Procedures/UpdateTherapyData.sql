-- Stand-in for the stored procedure UpdateTherapyData (SQLite SQL; conventions in ../../README.md).
UPDATE EncoreWarehouse.TherapyDataRepository SET
    Version = (SELECT t.Version FROM "@TherapyData" t WHERE t.CompanyID = TherapyDataRepository.CompanyID AND t.InteractionID = TherapyDataRepository.InteractionID),
    SerializedType = (SELECT t.SerializedType FROM "@TherapyData" t WHERE t.CompanyID = TherapyDataRepository.CompanyID AND t.InteractionID = TherapyDataRepository.InteractionID),
    TherapyData = (SELECT t.TherapyData FROM "@TherapyData" t WHERE t.CompanyID = TherapyDataRepository.CompanyID AND t.InteractionID = TherapyDataRepository.InteractionID),
    CompressionTypeID = (SELECT t.CompressionTypeID FROM "@TherapyData" t WHERE t.CompanyID = TherapyDataRepository.CompanyID AND t.InteractionID = TherapyDataRepository.InteractionID)
WHERE EXISTS (SELECT 1 FROM "@TherapyData" t WHERE t.CompanyID = TherapyDataRepository.CompanyID AND t.InteractionID = TherapyDataRepository.InteractionID);
