-- Stand-in for the stored procedure GetRemindersByUser (SQLite SQL; conventions in ../../README.md).
-- The reminders that match, counted, then one page of them read.
DROP TABLE IF EXISTS temp.ReminderSearchIDs;
CREATE TEMP TABLE ReminderSearchIDs AS SELECT r.ReminderID FROM Reminder r JOIN vPatientRow v ON v.PatientID = r.PatientID
WHERE v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND r.Deleted = 0 AND CASE @SearchType
        WHEN 'Mine' THEN v.PatientID IN (SELECT PatientID FROM UserPatients WHERE UserID = (SELECT UserID FROM Users WHERE UserName = @Username)) AND v.Active = 1
        WHEN 'Archived' THEN v.Active = 0 WHEN 'SearchAll' THEN 1 ELSE v.Active = 1 END AND CASE @Show WHEN 'Completed' THEN r.Completed = 1 WHEN 'All' THEN 1 ELSE r.Completed = 0 END AND (COALESCE(@SearchCriteria, '') = '' OR CASE @FilterType
        WHEN 'PatientName' THEN v.LastName LIKE @SearchCriteria || '%' OR v.FirstName LIKE @SearchCriteria || '%'
        WHEN 'CreationDate' THEN date(r.CreationDate) = date(@SearchCriteria)
        ELSE date(r.DueDate) = date(@SearchCriteria) END);
SELECT (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount" FROM temp.ReminderSearchIDs;
SELECT r.ReminderID, r.ReminderGUID, r.ReminderText, r.DueDate, r.Completed, r.CompletedDate, r.LastUpdateTime, r.CreationDate, r.Deleted,
    v.PatientID, v.PersonGUID, v.FirstName, v.MiddleName, v.LastName, v.PatientUUID, v.HomePhone, v.SDRFirstName AS SdrFirstName,
    v.SDRLastName AS SdrLastName, v.SDRTitle AS SdrTitle, v.ClinFirstName, v.ClinLastName, v.ClinTitle, v.SleepLabName,
    COALESCE((SELECT a.AccessLevelID FROM PatientAccessLevel a WHERE a.UserID = (SELECT UserID FROM Users WHERE UserName = @Username) AND a.PatientID = v.PatientID),
        CASE WHEN v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) THEN 2 ELSE 0 END) AS "AccessLevelID::int"
FROM Reminder r JOIN vPatientRow v ON v.PatientID = r.PatientID JOIN temp.ReminderSearchIDs s ON s.ReminderID = r.ReminderID
ORDER BY CASE WHEN @SortOrder LIKE 'desc%' THEN NULL ELSE CASE @OrderBy WHEN 'Patient' THEN v.LastName || ', ' || v.FirstName WHEN 'Created' THEN r.CreationDate WHEN 'Text' THEN r.ReminderText
        ELSE r.DueDate END END, CASE WHEN @SortOrder LIKE 'desc%' THEN CASE @OrderBy WHEN 'Patient' THEN v.LastName || ', ' || v.FirstName WHEN 'Created' THEN r.CreationDate WHEN 'Text' THEN r.ReminderText
        ELSE r.DueDate END END DESC, r.ReminderID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
DROP TABLE temp.ReminderSearchIDs;
