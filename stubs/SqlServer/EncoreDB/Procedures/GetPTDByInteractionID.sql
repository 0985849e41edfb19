-- Stand-in for the stored procedure GetPTDByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT i.CompanyID AS "@CompanyID", r.Version AS "@Version", r.SerializedType AS "@SerializedType", i.InteractionGUID AS "@FSID",
    r.TherapyData AS "@TherapyData", r.CompressionTypeID AS "@CompressionTypeID", d.DownloadSourceID AS "@DownloadSourceID",
    d.UnitSerial AS "@UnitSerial", d.UnitModel AS "@UnitModel", d.DeviceFirmwareVersion AS "@DeviceFirmwareVersion"
FROM Interaction i
JOIN Download d ON d.InteractionID = i.InteractionID
JOIN EncoreWarehouse.TherapyDataRepository r ON r.InteractionID = i.InteractionID AND r.CompanyID = i.CompanyID
WHERE i.InteractionID = @InteractionID AND i.Deleted = 0;
