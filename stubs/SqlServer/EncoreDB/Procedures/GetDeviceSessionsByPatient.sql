-- Stand-in for the stored procedure GetDeviceSessionsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID, PatientID, StartTime, EndTime, AppSessionID, TherapySessionSummaryData, CompressionTypeID, Suspect
FROM DeviceSessions WHERE PatientID = @PatientID ORDER BY StartTime;
