-- Stand-in for the stored procedure GetNotificationCountsByUser (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT (COUNT(DISTINCT p.PatientID) + @ResultsPerPage - 1) / @ResultsPerPage FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Person pe ON pe.PersonID = p.PatientID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
    LEFT JOIN Company c ON c.CompanyID = p.CompanyID
    LEFT JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN PatientAccessLevel a ON a.UserID = u.UserID AND a.PatientID = p.PatientID
    JOIN Notifications n ON n.PatientID = p.PatientID AND n.Deleted = 0 JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
    AND (COALESCE(@NotificationCategoryID, 0) = 0 OR n.NotificationCategoryID = @NotificationCategoryID)) AS "@PageCount";
SELECT COALESCE(a.AccessLevelID, 0) AS "AccessLevelID::int", p.PatientID, p.CompanyID AS PatientCompanyID, pe.PersonGUID, pe.FirstName, pe.LastName,
    pe.MiddleName, ci.HomePhone, c.CompanyName, p.DateCreated, u.CompanyID AS UserCompanyID, sd.CompanyID AS SleepDrCompanyID,
    SUM(CASE WHEN t.CountGroup = 'Health' THEN 1 ELSE 0 END) AS "HealthNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'Usage' THEN 1 ELSE 0 END) AS "UsageNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'Rx' THEN 1 ELSE 0 END) AS "RxNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'Device' THEN 1 ELSE 0 END) AS "DeviceNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'Questionnaire' THEN 1 ELSE 0 END) AS "QuestionnaireNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'CMS' THEN 1 ELSE 0 END) AS "CMSNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'Oximetry' THEN 1 ELSE 0 END) AS "OximetryNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'MessageClinician' THEN 1 ELSE 0 END) AS "MessageClinicianNotificationCount::int",
    SUM(CASE WHEN t.CountGroup = 'MessagePhysician' THEN 1 ELSE 0 END) AS "MessagePhysicianNotificationCount::int"
FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Person pe ON pe.PersonID = p.PatientID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
    LEFT JOIN Company c ON c.CompanyID = p.CompanyID
    LEFT JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN PatientAccessLevel a ON a.UserID = u.UserID AND a.PatientID = p.PatientID
    JOIN Notifications n ON n.PatientID = p.PatientID AND n.Deleted = 0 JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
    AND (COALESCE(@NotificationCategoryID, 0) = 0 OR n.NotificationCategoryID = @NotificationCategoryID)
GROUP BY p.PatientID
ORDER BY CASE WHEN @SortOrder = 'Descending' THEN CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName ELSE pe.LastName END END DESC,
    CASE WHEN @SortOrder = 'Descending' THEN NULL ELSE CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName ELSE pe.LastName END END, p.PatientID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
