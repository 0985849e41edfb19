-- Stand-in for the stored procedure InsertDevicePerformanceCheck (SQLite SQL; conventions in ../../README.md).
-- @DevicePerformanceCheckData dbo.udtDevicePerformanceCheck READONLY
SELECT CASE WHEN (SELECT COUNT(*) FROM "@DevicePerformanceCheckData") = 0 THEN 'No performance check codes' END AS "@ERROR";
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (NEWID(), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, @InteractionTypeID, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO DevicePerformanceCheck (InteractionID, DownloadSourceID, CodeID, SequenceNumber, RawData, ObfuscatedStringData)
SELECT @InteractionID, @DownloadSourceID, CodeID, SequenceNumber, RawData, ObfuscatedStringData FROM "@DevicePerformanceCheckData";
