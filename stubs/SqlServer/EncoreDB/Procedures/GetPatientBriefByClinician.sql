-- Stand-in for the stored procedure GetPatientBriefByClinician (SQLite SQL; conventions in ../../README.md).
SELECT * FROM (
SELECT v.PatientID, v.PersonGUID, v.FirstName, v.LastName, v.PatientUUID, v.Active,
    (SELECT r.ReminderID FROM Reminder r WHERE r.PatientID = v.PatientID AND r.Completed = 0 AND r.Deleted = 0 AND r.DueDate < strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
        ORDER BY r.DueDate, r.ReminderID LIMIT 1) AS "LateReminderID::int",
    (SELECT r.ReminderText FROM Reminder r WHERE r.PatientID = v.PatientID AND r.Completed = 0 AND r.Deleted = 0 AND r.DueDate < strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
        ORDER BY r.DueDate, r.ReminderID LIMIT 1) AS LateReminderText,
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'LowHoursOfUse' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "LowHoursOfUse::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'HasDiscontinuedTherapy' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "HasDiscontinuedTherapy::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'AHI' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "AHI::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'AHITrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "AHITrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'CMSComplianceAchievedNotification' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "CMSComplianceAchievedNotification::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'NotEnoughDaysOfUse' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "NotEnoughDaysOfUse::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'ClearAirwayApneaIndex' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "ClearAirwayApneaIndex::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'ClearAirwayApneaIndexTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "ClearAirwayApneaIndexTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'Leak' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "Leak::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'PeriodicBreathing' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "PeriodicBreathing::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'PeriodicBreathingTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "PeriodicBreathingTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'PatientTriggeredBreathsThreshold' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "PatientTriggeredBreathsThreshold::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'PatientTriggeredBreathsTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "PatientTriggeredBreathsTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'RespiratoryRateThreshold' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "RespiratoryRateThreshold::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'RespiratoryRateTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "RespiratoryRateTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'TidalVolumeThreshold' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "TidalVolumeThreshold::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'TidalVolumeTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "TidalVolumeTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'MinuteVentilationThreshold' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "MinuteVentilationThreshold::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'MinuteVentilationTrend' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "MinuteVentilationTrend::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'ExcessivePressureThreshold' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "ExcessivePressureThreshold::bit",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = v.PatientID AND t.Description = 'OximetryDataAvailable' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "OximetryDataAvailable::bit",
    EXISTS (SELECT 1 FROM Notifications n WHERE n.PatientID = v.PatientID AND n.Acknowledged = 0 AND n.Deleted = 0) AS AnyNotification
FROM vPatientRow v
WHERE v.ClinicianID = @ClinicianID AND v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND v.Active = 1) b
WHERE @filter = '0' OR (@filter = '1' AND b.AnyNotification) OR (@filter = '2' AND NOT b.AnyNotification)
ORDER BY b.LastName, b.FirstName, b.PatientID;
