-- Stand-in for the stored procedure GetCrossPatientStatistics (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientID, COUNT(td.TherapyDate) AS "DaysWithData::int", SUM(CASE WHEN td.UsageHours > 0 THEN 1 ELSE 0 END) AS "DaysWithUsage::int",
    SUM(CASE WHEN td.UsageHours >= 4 THEN 1 ELSE 0 END) AS "DaysOver4Hours::int", AVG(td.UsageHours) AS "AverageUsageHours::float"
FROM "@EntityList" el JOIN Patient pa ON pa.PatientID = el.EntityID AND pa.CompanyID = @CompanyID
LEFT JOIN TherapyDay td ON td.PatientID = pa.PatientID AND (@ProcessAllData = 1 OR (td.TherapyDate >= @StartTime AND td.TherapyDate <= @EndTime))
GROUP BY pa.PatientID
ORDER BY pa.PatientID;
