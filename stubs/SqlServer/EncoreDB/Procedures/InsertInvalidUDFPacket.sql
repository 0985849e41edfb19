-- Stand-in for the stored procedure InsertInvalidUDFPacket (SQLite SQL; conventions in ../../README.md).
INSERT INTO InvalidUDFPacket (InvalidUDFDownloadID, UDFPacketFailureReasonID) VALUES (@InvalidUDFDownloadID, @UDFPacketFailureReasonID);
