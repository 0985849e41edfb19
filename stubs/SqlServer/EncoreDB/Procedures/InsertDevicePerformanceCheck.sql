-- Stand-in for the stored procedure InsertDevicePerformanceCheck (SQLite SQL; conventions in ../../README.md).
-- @DevicePerformanceCheckData dbo.udtDevicePerformanceCheck READONLY
SELECT CASE WHEN (SELECT COUNT(*) FROM "@DevicePerformanceCheckData") = 0 THEN 'No performance check codes' END AS "@ERROR";
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-4' || substr(hex(randomblob(2)), 2) || '-' || substr('89ab', 1 + abs(random()) % 4, 1) || substr(hex(randomblob(2)), 2) || '-' || hex(randomblob(6))), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, @InteractionTypeID, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO DevicePerformanceCheck (InteractionID, DownloadSourceID, CodeID, SequenceNumber, RawData, ObfuscatedStringData)
SELECT @InteractionID, @DownloadSourceID, CodeID, SequenceNumber, RawData, ObfuscatedStringData FROM "@DevicePerformanceCheckData";
