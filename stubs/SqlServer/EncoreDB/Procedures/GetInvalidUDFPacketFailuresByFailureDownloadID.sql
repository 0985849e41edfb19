-- Stand-in for the stored procedure GetInvalidUDFPacketFailuresByFailureDownloadID (SQLite SQL; conventions in ../../README.md).
SELECT UDFPacketFailureReasonID FROM InvalidUDFPacket WHERE InvalidUDFDownloadID = @InvalidUDFDownloadID ORDER BY rowid;
