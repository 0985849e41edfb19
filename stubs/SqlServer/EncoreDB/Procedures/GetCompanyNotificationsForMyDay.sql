-- Stand-in for the stored procedure GetCompanyNotificationsForMyDay (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT COUNT(*) FROM Notifications n JOIN Users u ON u.UserName = @Username
WHERE n.PatientID IS NULL AND n.CompanyID = u.CompanyID AND n.Deleted = 0 AND (@Status = 'All' OR n.Acknowledged = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, n.NotificationTypeID))) AS "@TotalNumberOfRecords";
SELECT n.NotificationID, n.NotificationTypeID, n.DateCreated AS NotificationsDateCreated, n.NotificationText, n.Acknowledged AS NotificationsAcknowledged,
    n.Deleted AS NotificationsDeleted
FROM Notifications n JOIN Users u ON u.UserName = @Username
WHERE n.PatientID IS NULL AND n.CompanyID = u.CompanyID AND n.Deleted = 0 AND (@Status = 'All' OR n.Acknowledged = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, n.NotificationTypeID))
ORDER BY CASE WHEN @SortOrder = 'Descending' THEN n.DateCreated END DESC, CASE WHEN @SortOrder = 'Descending' THEN NULL ELSE n.DateCreated END, n.NotificationID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
