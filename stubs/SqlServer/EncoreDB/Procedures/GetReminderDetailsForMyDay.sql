-- Stand-in for the stored procedure GetReminderDetailsForMyDay (SQLite SQL; conventions in ../../README.md).
SELECT r.ReminderID, r.ReminderGUID, r.CreationDate AS ReminderCreationDate, r.DueDate AS ReminderDueDate, r.Completed AS ReminderCompleted,
    r.ReminderText, r.CompletedDate AS ReminderCompletedDate, r.LastUpdateTime AS ReminderLastUpdateTime, r.Increment AS ReminderIncrement,
    r.DurationType AS ReminderDuration, r.Deleted AS ReminderDeleted, r.CreateById AS ReminderCreateById
FROM Reminder r WHERE r.PatientID = @PatientID AND r.Deleted = 0 AND (@Status = 'All' OR r.Completed = 0)
ORDER BY r.DueDate, r.ReminderID;
