-- Stand-in for the stored procedure GetNotificationsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage FROM vPatientNotification v
        WHERE v.PatientID = @PatientID AND v.Deleted = 0 AND (@NotificationCategoryID IS NULL OR v.NotificationCategoryID = @NotificationCategoryID)) AS "@PageCount";
SELECT COALESCE(a.AccessLevelID, 0) AS "AccessLevelID::int", v.NotificationID, v.NotificationTypeID, v.NotificationCategoryID, v.NotificationDateCreated,
    v.EffectiveDateRangeStart, v.EffectiveDateRangeEnd, v.NotificationText, v.PatientCompanyID, v.PatientID, v.PersonGUID, v.FirstName, v.LastName,
    v.MiddleName, v.DateCreated, v.HomePhone, v.CompanyName, v.UserCompanyID, v.SleepDrCompanyID
FROM vPatientNotification v LEFT JOIN Users u ON u.UserName = @Username
    LEFT JOIN PatientAccessLevel a ON a.UserID = u.UserID AND a.PatientID = v.PatientID
WHERE v.PatientID = @PatientID AND v.Deleted = 0 AND (@NotificationCategoryID IS NULL OR v.NotificationCategoryID = @NotificationCategoryID)
ORDER BY CASE WHEN @SortOrder = 'Descending' THEN CASE @OrderBy WHEN 'LastName' THEN v.LastName WHEN 'FirstName' THEN v.FirstName ELSE v.NotificationDateCreated END END DESC,
    CASE WHEN @SortOrder = 'Descending' THEN NULL ELSE CASE @OrderBy WHEN 'LastName' THEN v.LastName WHEN 'FirstName' THEN v.FirstName ELSE v.NotificationDateCreated END END,
    v.NotificationID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
