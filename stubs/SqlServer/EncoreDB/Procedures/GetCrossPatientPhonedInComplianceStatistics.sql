-- Stand-in for the stored procedure GetCrossPatientPhonedInComplianceStatistics (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientID, COUNT(pic.InteractionID) AS "PhoneInCount::int", AVG(pic.TherapyHours30DayAvg) AS "AverageTherapyHours30DayAvg::float",
    SUM(pic.Sessions4HoursIn30Days) AS "Sessions4HoursIn30Days::int"
FROM "@dtPatientIDs" ids JOIN Patient pa ON pa.PatientID = ids.ID AND pa.CompanyID = @CompanyID
LEFT JOIN Interaction i ON i.PatientID = pa.PatientID AND i.Deleted = 0 AND i.InteractionTime >= @StartTime AND i.InteractionTime <= @EndTime
LEFT JOIN PhoneInCompliance pic ON pic.InteractionID = i.InteractionID
GROUP BY pa.PatientID
ORDER BY pa.PatientID;
