-- Stand-in for the stored procedure GetPSTDByTimespan (SQLite SQL; conventions in ../../README.md).
-- First result: the sessions (SerializedType 30, SessionsSummarizedV4) starting within the days @StartTime..@EndTime, each day
-- beginning at @StartOfDayHour, and the stored days (31, DaysSummarizedV4) of those dates; suspect ones only with @ReturnSuspect.
-- Second result: the downloads overlapping those days.
SELECT 30 AS "SerializedType::int", CompressionTypeID, TherapySessionSummaryData AS "Data::varbinary", NULL AS "DayStorageDate::datetime"
FROM DeviceSessions
WHERE PatientID = @PatientID AND (Suspect = 0 OR @ReturnSuspect = 1)
    AND StartTime >= datetime(date(@StartTime), '+' || @StartOfDayHour || ' hours')
    AND StartTime < datetime(date(@EndTime), '+1 day', '+' || @StartOfDayHour || ' hours')
UNION ALL
SELECT 31, COALESCE(CompressionTypeID, 5), TherapyDayStorageData, DayStorageDate
FROM TherapyDayStorage
WHERE PatientID = @PatientID AND (Suspect = 0 OR @ReturnSuspect = 1) AND date(DayStorageDate) BETWEEN date(@StartTime) AND date(@EndTime);
SELECT d.InteractionID, d.FirstSessionTime, d.LastSessionTime
FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID
WHERE i.PatientID = @PatientID AND date(d.FirstSessionTime) <= date(@EndTime, '+1 day') AND date(d.LastSessionTime) >= date(@StartTime)
ORDER BY d.FirstSessionTime;
