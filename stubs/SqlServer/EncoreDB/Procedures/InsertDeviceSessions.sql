-- Stand-in for the stored procedure InsertDeviceSessions (SQLite SQL; conventions in ../../README.md).
-- Rows already stored (same patient and start) are replaced, so a table sent again is harmless.
INSERT OR REPLACE INTO DeviceSessions (CompanyID, PatientID, StartTime, EndTime, AppSessionID, TherapySessionSummaryData, CompressionTypeID, Suspect)
SELECT CompanyID, PatientID, StartTime, EndTime, AppSessionID, TherapySessionSummaryData, CompressionTypeID, COALESCE(Suspect, 0) FROM "@DeviceSessions";
