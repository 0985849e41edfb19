-- Stand-in for the stored procedure InsertInvalidUDFDownload (SQLite SQL; conventions in ../../README.md).
INSERT INTO InvalidUDFDownload (PatientID, InteractionID, UnitSerial, UnitModel, DeviceFirmwareVersion, UDFDownloadImage, TotalSessionCount,
    UDFDownloadFailureReasonID, EncoreID, DateCreated)
VALUES (@PatientID, @InteractionID, @UnitSerial, @UnitModel, @DeviceFirmwareVersion, @UDFDownloadImage, @TotalSessionCount, @UDFDownloadFailureReasonID,
    NULL, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
SELECT last_insert_rowid() AS "@InvalidUDFDownloadID";
