-- Stand-in for the stored procedure GetPatientDataDuration (SQLite SQL; conventions in ../../README.md).
SELECT SUM(CAST(strftime('%s', EndTime) AS INTEGER) - CAST(strftime('%s', StartTime) AS INTEGER)) AS "@DurationInSeconds",
    MIN(StartTime) AS "@StartTime", MAX(EndTime) AS "@EndTime"
FROM DeviceSessions WHERE PatientID = @PatientID AND Suspect = 0;
