-- Stand-in for the stored procedure GetCrossPatientVIC90Details (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientUUID, pe.FirstName AS PatientFirstName, pe.MiddleName AS PatientMiddleName, pe.LastName AS PatientLastName, o.OfficeName,
    pa.DateCreated AS Setupdate, i.InteractionTime, ip.Name AS PrimaryInsuranceProviderName, ip.PlanName AS PrimaryInsurancePlanName, v.VIC90Code,
    v.StartDate, v.EndDate, v.CompliantDays, v.DaysWithUsage, v.Best30StartDate, v.Best30CompliantDays,
    (SELECT AVG(td.UsageHours) FROM TherapyDay td WHERE td.PatientID = i.PatientID AND td.TherapyDate > date(v.EndDate, '-30 days')
        AND td.TherapyDate < date(v.EndDate, '+1 day')) AS "AverageTherapyHoursPerDayOverLast30::real",
    (SELECT AVG(td.UsageHours) FROM TherapyDay td WHERE td.PatientID = i.PatientID AND td.TherapyDate > date(v.EndDate, '-90 days')
        AND td.TherapyDate < date(v.EndDate, '+1 day')) AS "AverageTherapyHoursPerDayOverLast90::real"
FROM ComplianceVIC90 v JOIN Interaction i ON i.InteractionID = v.InteractionID
JOIN Patient pa ON pa.PatientID = i.PatientID JOIN Person pe ON pe.PersonID = pa.PatientID
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
WHERE pa.CompanyID = @CompanyID AND v.StartDate >= @StartDate AND i.Deleted = 0
ORDER BY pe.LastName, pe.FirstName, v.StartDate;
