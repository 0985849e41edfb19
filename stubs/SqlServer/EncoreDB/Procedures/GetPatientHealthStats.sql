-- Stand-in for the stored procedure GetPatientHealthStats (SQLite SQL; conventions in ../../README.md).
SELECT DayStorageDate, StatsVersion AS Version, StatsSerializedType AS SerializedTypeID, TherapyDayStatsData AS TherapyStats
FROM TherapyDayStorage
WHERE PatientID = @PatientID AND date(DayStorageDate) BETWEEN date(@StartDate) AND date(@EndDate)
ORDER BY DayStorageDate;
