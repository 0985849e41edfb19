-- Stand-in for the stored procedure InsertReminders (SQLite SQL; conventions in ../../README.md).
INSERT INTO Reminder (ReminderGUID, PatientID, CompanyID, CreationDate, DueDate, Completed, ReminderText, CompletedDate, LastUpdateTime, Increment,
    DurationType, Deleted, CreateById)
SELECT COALESCE(t.ReminderGUID, NEWID()), t.PatientID, @CompanyID, COALESCE(t.CreationDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), t.DueDate, COALESCE(t.Completed, 0), t.ReminderText,
    t.CompletedDate, COALESCE(t.LastUpdatedTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), t.Increment, t.Duration, COALESCE(t.Deleted, 0), COALESCE(t.CreatedByID, (SELECT UserID FROM Users WHERE UserName = @Username))
FROM "@remindersInfo" t;
