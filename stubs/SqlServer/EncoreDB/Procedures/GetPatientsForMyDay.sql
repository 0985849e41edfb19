-- Stand-in for the stored procedure GetPatientsForMyDay (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT COUNT(*) FROM (SELECT p.PatientID, 1 AS TypeID, n.NotificationTypeID AS SubTypeID FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Notifications n ON n.PatientID = p.PatientID AND n.Deleted = 0
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
        AND (@Status = 'All' OR n.Acknowledged = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, n.NotificationTypeID))
    UNION
    SELECT p.PatientID, 2, 0 FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Reminder r ON r.PatientID = p.PatientID AND r.Deleted = 0
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
        AND (@Status = 'All' OR r.Completed = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 2))) AS "@TotalNumberOfRecords";
SELECT p.PatientID, pe.FirstName, pe.LastName, pe.MiddleName, p.PatientUUID, ci.HomePhone, pe.PersonGUID AS PatientGuid, p.DateCreated AS SetUpDate,
    i.TypeID AS "TypeID::int", i.SubTypeID AS "SubTypeID::int", p.Photo IS NOT NULL AS "HasPhoto::bit"
FROM (SELECT p.PatientID, 1 AS TypeID, n.NotificationTypeID AS SubTypeID FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Notifications n ON n.PatientID = p.PatientID AND n.Deleted = 0
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
        AND (@Status = 'All' OR n.Acknowledged = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, n.NotificationTypeID))
    UNION
    SELECT p.PatientID, 2, 0 FROM Patient p JOIN Users u ON u.UserName = @Username
JOIN Reminder r ON r.PatientID = p.PatientID AND r.Deleted = 0
WHERE (p.CompanyID = u.CompanyID OR p.SleepDrID = u.UserID) AND (@SearchType IS NULL OR @SearchType <> 'Mine' OR p.ClinicianID = u.UserID)
        AND (@Status = 'All' OR r.Completed = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 2)) i JOIN Patient p ON p.PatientID = i.PatientID JOIN Person pe ON pe.PersonID = p.PatientID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
ORDER BY CASE WHEN @SortOrder = 'Descending' THEN CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'SetUpDate' THEN p.DateCreated ELSE pe.LastName END END DESC,
    CASE WHEN @SortOrder = 'Descending' THEN NULL ELSE CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'SetUpDate' THEN p.DateCreated ELSE pe.LastName END END,
    p.PatientID, i.TypeID, i.SubTypeID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
