-- Stand-in for the stored procedure GetModemNotificationsByCompany (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT COUNT(*) FROM Notifications n JOIN Users u ON u.UserName = @UserName AND u.CompanyID = @CompanyID
WHERE n.CompanyID = @CompanyID AND n.PatientID IS NULL AND n.Deleted = 0
    AND (COALESCE(@FilterColumn, 0) = 0
        OR @FilterColumn = 1 AND n.NotificationText = @FilterValue
        OR @FilterColumn = 2 AND (@DateOperator = 0 AND date(n.DateCreated) = date(@FilterValue) OR @DateOperator = 1 AND n.DateCreated < @FilterValue
            OR @DateOperator = 2 AND n.DateCreated > @FilterValue))) AS "@TotalNumberOfRecords";
SELECT n.CompanyID AS CompanyId, n.NotificationID, n.NotificationTypeID, n.NotificationCategoryID, n.DateCreated AS NotificationDateCreated,
    n.NotificationText AS EncoreID, n.EffectiveDateRangeStart, n.EffectiveDateRangeEnd
FROM Notifications n JOIN Users u ON u.UserName = @UserName AND u.CompanyID = @CompanyID
WHERE n.CompanyID = @CompanyID AND n.PatientID IS NULL AND n.Deleted = 0
    AND (COALESCE(@FilterColumn, 0) = 0
        OR @FilterColumn = 1 AND n.NotificationText = @FilterValue
        OR @FilterColumn = 2 AND (@DateOperator = 0 AND date(n.DateCreated) = date(@FilterValue) OR @DateOperator = 1 AND n.DateCreated < @FilterValue
            OR @DateOperator = 2 AND n.DateCreated > @FilterValue))
ORDER BY CASE WHEN @SortOrder = 1 THEN CASE @OrderBy WHEN 1 THEN n.NotificationText ELSE n.DateCreated END END DESC,
    CASE WHEN @SortOrder = 1 THEN NULL ELSE CASE @OrderBy WHEN 1 THEN n.NotificationText ELSE n.DateCreated END END, n.NotificationID
LIMIT @PageSize OFFSET (@CurrentPage - 1) * @PageSize;
