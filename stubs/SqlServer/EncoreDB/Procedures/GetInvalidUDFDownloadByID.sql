-- Stand-in for the stored procedure GetInvalidUDFDownloadByID (SQLite SQL; conventions in ../../README.md).
SELECT u.InvalidUDFDownloadID, u.PatientID, u.InteractionID, u.UnitSerial, u.UnitModel, u.DeviceFirmwareVersion, u.DateCreated,
    u.UDFDownloadFailureReasonID, u.TotalSessionCount, u.UDFDownloadImage FROM InvalidUDFDownload u WHERE u.InvalidUDFDownloadID = @InvalidUDFDownloadID;
