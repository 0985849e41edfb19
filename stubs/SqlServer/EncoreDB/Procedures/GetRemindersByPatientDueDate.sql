-- Stand-in for the stored procedure GetRemindersByPatientDueDate (SQLite SQL; conventions in ../../README.md).
SELECT r.ReminderID, r.ReminderGUID, r.ReminderText, r.DueDate, r.Completed, r.CompletedDate, r.LastUpdateTime, r.CreationDate, r.Deleted,
    v.PatientID, v.PersonGUID, v.FirstName, v.MiddleName, v.LastName, v.PatientUUID, v.HomePhone, v.SDRFirstName AS SdrFirstName,
    v.SDRLastName AS SdrLastName, v.SDRTitle AS SdrTitle, v.ClinFirstName, v.ClinLastName, v.ClinTitle, v.SleepLabName,
    COALESCE((SELECT a.AccessLevelID FROM PatientAccessLevel a WHERE a.UserID = (SELECT UserID FROM Users WHERE UserName = @Username) AND a.PatientID = v.PatientID),
        CASE WHEN v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) THEN 2 ELSE 0 END) AS "AccessLevelID::int"
FROM Reminder r JOIN vPatientRow v ON v.PatientID = r.PatientID WHERE r.PatientID = @PatientID AND r.Deleted = 0 AND CASE @filter WHEN 'Completed' THEN r.Completed = 1 WHEN 'All' THEN 1 ELSE r.Completed = 0 END
    AND (@DueDate IS NULL OR date(r.DueDate) <= date(@DueDate))
ORDER BY r.DueDate, r.ReminderID;
