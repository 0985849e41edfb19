-- Stand-in for the stored procedure GetCrossPatientVIC90Details (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientUUID, pe.FirstName AS PatientFirstName, pe.MiddleName AS PatientMiddleName, pe.LastName AS PatientLastName, o.OfficeName,
    pa.DateCreated AS Setupdate, i.InteractionTime, ip.Name AS PrimaryInsuranceProviderName, ip.PlanName AS PrimaryInsurancePlanName, v.VIC90Code,
    v.StartDate, v.EndDate, v.CompliantDays, v.DaysWithUsage, v.Best30StartDate, v.Best30CompliantDays, v.AverageTherapyHoursPerDayOverLast30,
    v.AverageTherapyHoursPerDayOverLast90
FROM ComplianceVIC90 v JOIN Interaction i ON i.InteractionID = v.InteractionID
JOIN Patient pa ON pa.PatientID = v.PatientID JOIN Person pe ON pe.PersonID = pa.PatientID
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
WHERE pa.CompanyID = @CompanyID AND v.StartDate >= @StartDate AND i.Deleted = 0
ORDER BY pe.LastName, pe.FirstName, v.StartDate;
