-- Stand-in for the stored procedure GetPatientAndCompanyItemsCount (SQLite SQL; conventions in ../../README.md).
SELECT 1 AS "Type::int", n.NotificationTypeID AS "SubType::int", COUNT(*) AS "ItemCount::int"
FROM Notifications n JOIN Users u ON u.UserName = @Username
WHERE n.Deleted = 0 AND n.Acknowledged = 0 AND (n.PatientID IS NULL AND n.CompanyID = u.CompanyID
    OR n.PatientID IN (SELECT p.PatientID FROM Patient p JOIN Users u ON u.UserName = @Username
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)))
GROUP BY n.NotificationTypeID
UNION ALL
SELECT 2, 0, c FROM (SELECT COUNT(*) AS c FROM Reminder r WHERE r.Deleted = 0 AND r.Completed = 0
    AND r.PatientID IN (SELECT p.PatientID FROM Patient p JOIN Users u ON u.UserName = @Username
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID))) WHERE c > 0;
