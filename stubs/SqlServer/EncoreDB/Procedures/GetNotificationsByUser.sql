-- Stand-in for the stored procedure GetNotificationsByUser (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE(a.AccessLevelID, 0) AS "AccessLevelID::int", v.NotificationID, v.NotificationTypeID, v.NotificationCategoryID, v.NotificationDateCreated,
    v.EffectiveDateRangeStart, v.EffectiveDateRangeEnd, v.NotificationText, v.PatientCompanyID, v.PatientID, v.PersonGUID, v.FirstName, v.LastName,
    v.MiddleName, v.DateCreated, v.HomePhone, v.CompanyName, v.UserCompanyID, v.SleepDrCompanyID
FROM vPatientNotification v JOIN Patient p ON p.PatientID = v.PatientID JOIN Users u ON u.UserName = @Username
LEFT JOIN PatientAccessLevel a ON a.UserID = u.UserID AND a.PatientID = v.PatientID
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
    AND v.Deleted = 0 AND (@NotificationCategoryID IS NULL OR v.NotificationCategoryID = @NotificationCategoryID)
ORDER BY v.NotificationDateCreated DESC, v.NotificationID DESC;
