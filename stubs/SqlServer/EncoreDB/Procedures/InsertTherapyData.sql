-- Stand-in for the stored procedure InsertTherapyData (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO EncoreWarehouse.TherapyDataRepository (CompanyID, InteractionID, Version, SerializedType, TherapyData, CompressionTypeID)
SELECT CompanyID, InteractionID, @Version, @SerializedType, @TherapyData, @CompressionTypeID FROM Interaction WHERE InteractionID = @InteractionID;
SELECT CASE WHEN changes() = 0 THEN 'Interaction ' || @InteractionID || ' not found' END AS "@ERROR";
