-- Stand-in for the stored procedure GetAllOfficeBriefs (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeID, o.OfficeName,
    CAST((SELECT COUNT(*) FROM Users u JOIN Person p ON p.PersonID = u.UserID WHERE p.OfficeID = o.OfficeID AND u.Deleted = 0) AS TEXT) AS QuantityOfficeUsers,
    EXISTS (SELECT 1 FROM PatientRecalculationQueue q JOIN Person pp ON pp.PersonID = q.PatientID WHERE pp.OfficeID = o.OfficeID AND q.EndTime IS NULL) AS "IsRecalculating::bit",
    (SELECT CAST(100 * SUM(q.EndTime IS NOT NULL) / COUNT(*) AS TEXT) FROM PatientRecalculationQueue q JOIN Person pp ON pp.PersonID = q.PatientID
        WHERE pp.OfficeID = o.OfficeID) AS PercentComplete,
    s.OfficeID AS OfficeSystemSettings_OfficeID
FROM Office o LEFT JOIN OfficeSystemSettings s ON s.OfficeID = o.OfficeID
WHERE o.CompanyID = COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username))
    AND (@OfficeTypeID IS NULL OR @OfficeTypeID = 0 OR o.OfficeTypeID = @OfficeTypeID)
    AND (@OfficeStateFilter = 0 OR (@OfficeStateFilter = 1 AND o.Deleted = 0) OR (@OfficeStateFilter = 2 AND o.Deleted = 1))
ORDER BY o.OfficeName;
