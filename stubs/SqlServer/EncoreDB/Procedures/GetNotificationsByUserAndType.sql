-- Stand-in for the stored procedure GetNotificationsByUserAndType (SQLite SQL; conventions in ../../README.md).
SELECT p.PatientID, pe.FirstName, pe.LastName, pe.MiddleName, MIN(n.DateCreated) AS "NotificationDateCreated::datetime",
    SUM(CASE WHEN t.Description = 'LowHoursOfUsage' THEN 1 ELSE 0 END) AS "LowHoursOfUsage::int",
    SUM(CASE WHEN t.Description = 'NotEnoughDaysOfUsage' THEN 1 ELSE 0 END) AS "NotEnoughDaysOfUsage::int",
    SUM(CASE WHEN t.Description = 'AHI' THEN 1 ELSE 0 END) AS "AHI::int",
    SUM(CASE WHEN t.Description = 'AHITrend' THEN 1 ELSE 0 END) AS "AHITrend::int",
    SUM(CASE WHEN t.Description = 'CMSComplianceAchievedNotification' THEN 1 ELSE 0 END) AS "CMSComplianceAchievedNotification::int",
    SUM(CASE WHEN t.Description = 'Leak' THEN 1 ELSE 0 END) AS "Leak::int",
    SUM(CASE WHEN t.Description = 'ClearAirwayApneaIndex' THEN 1 ELSE 0 END) AS "ClearAirwayApneaIndex::int",
    SUM(CASE WHEN t.Description = 'ClearAirwayApneaIndexTrend' THEN 1 ELSE 0 END) AS "ClearAirwayApneaIndexTrend::int",
    SUM(CASE WHEN t.Description = 'PeriodicBreathing' THEN 1 ELSE 0 END) AS "PeriodicBreathing::int",
    SUM(CASE WHEN t.Description = 'PeriodicBreathingTrend' THEN 1 ELSE 0 END) AS "PeriodicBreathingTrend::int",
    SUM(CASE WHEN t.Description = 'PatientTriggeredBreathsThreshold' THEN 1 ELSE 0 END) AS "PatientTriggeredBreathsThreshold::int",
    SUM(CASE WHEN t.Description = 'PatientTriggeredBreathsTrend' THEN 1 ELSE 0 END) AS "PatientTriggeredBreathsTrend::int",
    SUM(CASE WHEN t.Description = 'RespiratoryRateThreshold' THEN 1 ELSE 0 END) AS "RespiratoryRateThreshold::int",
    SUM(CASE WHEN t.Description = 'RespiratoryRateTrend' THEN 1 ELSE 0 END) AS "RespiratoryRateTrend::int",
    SUM(CASE WHEN t.Description = 'TidalVolumeThreshold' THEN 1 ELSE 0 END) AS "TidalVolumeThreshold::int",
    SUM(CASE WHEN t.Description = 'TidalVolumeTrend' THEN 1 ELSE 0 END) AS "TidalVolumeTrend::int",
    SUM(CASE WHEN t.Description = 'MinuteVentilationThreshold' THEN 1 ELSE 0 END) AS "MinuteVentilationThreshold::int",
    SUM(CASE WHEN t.Description = 'MinuteVentilationTrend' THEN 1 ELSE 0 END) AS "MinuteVentilationTrend::int",
    SUM(CASE WHEN t.Description = 'ExcessivePressureThreshold' THEN 1 ELSE 0 END) AS "ExcessivePressureThreshold::int",
    SUM(CASE WHEN t.Description = 'IssueDeivce' THEN 1 ELSE 0 END) AS "IssueDeivce::int",
    SUM(CASE WHEN t.Description = 'OximetryDataAvailable' THEN 1 ELSE 0 END) AS "OximetryDataAvailable::int"
FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Person pe ON pe.PersonID = p.PatientID
    JOIN Notifications n ON n.PatientID = p.PatientID AND n.Deleted = 0 AND n.Acknowledged = 0
    JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
    AND (@NotificationCategoryID IS NULL OR n.NotificationCategoryID = @NotificationCategoryID)
GROUP BY p.PatientID;
