-- Stand-in for the stored procedure GetPatientSearchResults (SQLite SQL; conventions in ../../README.md).
-- The patients that match the search type and filter, counted, then one page of them read.
DROP TABLE IF EXISTS temp.PatientSearchIDs;
CREATE TEMP TABLE PatientSearchIDs AS SELECT v.PatientID
FROM (SELECT u.*, EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = u.PatientID AND t.Description = 'LowHoursOfUse' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "LowHoursOfUse",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = u.PatientID AND t.Description = 'BadSignal' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "BadSignal",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = u.PatientID AND t.Description = 'NotEnoughDaysOfUse' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "NotEnoughDaysOfUse",
    EXISTS (SELECT 1 FROM Notifications n JOIN NotificationTypes t ON t.NotificationTypeID = n.NotificationTypeID
        WHERE n.PatientID = u.PatientID AND t.Description = 'TherapyDiscontinued' AND n.Acknowledged = 0 AND n.Deleted = 0) AS "TherapyDiscontinued" FROM vPatientUsageRow u) v WHERE v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND CASE @SearchType
        WHEN 'Mine' THEN v.Active = 1 AND v.PatientID IN (SELECT PatientID FROM UserPatients WHERE UserID = (SELECT UserID FROM Users WHERE UserName = @Username))
        WHEN 'Archived' THEN v.Active = 0
        WHEN 'SearchAll' THEN 1
        WHEN 'LowHoursOfUse' THEN v.Active = 1 AND v.LowHoursOfUse
        WHEN 'BadSignal' THEN v.Active = 1 AND v.BadSignal
        WHEN 'NotEnoughDaysOfUse' THEN v.Active = 1 AND v.NotEnoughDaysOfUse
        WHEN 'TherapyDiscontinued' THEN v.Active = 1 AND v.TherapyDiscontinued
        ELSE v.Active = 1 END
    AND (COALESCE(@FilterValue, '') = '' OR CASE @FilterType
        WHEN 'FirstName' THEN v.FirstName LIKE @FilterValue || '%'
        WHEN 'FacilityPatientID' THEN v.PatientUUID LIKE @FilterValue || '%'
        WHEN 'SerialNumber' THEN EXISTS (SELECT 1 FROM Download d JOIN Interaction di ON di.InteractionID = d.InteractionID WHERE di.PatientID = v.PatientID AND d.UnitSerial LIKE @FilterValue || '%')
        ELSE v.LastName LIKE @FilterValue || '%' END);
SELECT COUNT(*) AS "@RecordCount", (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount" FROM temp.PatientSearchIDs;
SELECT v.PatientID, v.PersonGUID AS PersonGuid, v.FirstName, v.MiddleName, v.LastName, v.PatientUUID, v.CompanyName, v.OfficeName,
    v.SDRFirstName AS SdrFirstName, v.SDRLastName AS SdrLastName, v.SDRTitle AS SdrTitle, v.ClinFirstName, v.ClinLastName, v.ClinTitle,
    v.SleepLabName, v.LastUnitModeID, v.UsageAsOfDate, v.SetupDate, v.PressureMin, v.PressureMax, v.Mask, v.EDIEntityJobStatusID,
    CAST(v.LastUnitModeID AS NVARCHAR(10)) AS UnitModeDescription
FROM vPatientUsageRow v JOIN temp.PatientSearchIDs s ON s.PatientID = v.PatientID WHERE NOT COALESCE(@RetrieveCountsOnly, 0)
ORDER BY CASE WHEN @SortOrder LIKE 'desc%' THEN NULL ELSE CASE @OrderBy WHEN 'FirstName' THEN v.FirstName WHEN 'LastName' THEN v.LastName WHEN 'FacilityPatientID' THEN v.PatientUUID
        WHEN 'SetupDate' THEN v.SetupDate WHEN 'PatientID' THEN v.PatientID ELSE v.LastName || ', ' || v.FirstName END END,
    CASE WHEN @SortOrder LIKE 'desc%' THEN CASE @OrderBy WHEN 'FirstName' THEN v.FirstName WHEN 'LastName' THEN v.LastName WHEN 'FacilityPatientID' THEN v.PatientUUID
        WHEN 'SetupDate' THEN v.SetupDate WHEN 'PatientID' THEN v.PatientID ELSE v.LastName || ', ' || v.FirstName END END DESC, v.PatientID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
DROP TABLE temp.PatientSearchIDs;
