-- Stand-in for the stored procedure UpdateDeviceSessions (SQLite SQL; conventions in ../../README.md).
UPDATE DeviceSessions SET
    TherapySessionSummaryData = (SELECT t.TherapySessionSummaryData FROM "@DeviceSessions" t WHERE t.PatientID = DeviceSessions.PatientID AND t.StartTime = DeviceSessions.StartTime),
    CompressionTypeID = (SELECT t.CompressionTypeID FROM "@DeviceSessions" t WHERE t.PatientID = DeviceSessions.PatientID AND t.StartTime = DeviceSessions.StartTime)
WHERE EXISTS (SELECT 1 FROM "@DeviceSessions" t WHERE t.PatientID = DeviceSessions.PatientID AND t.StartTime = DeviceSessions.StartTime);
