-- Stand-in for the stored procedure UpdateReminder (SQLite SQL; conventions in ../../README.md).
UPDATE Reminder SET CreationDate = COALESCE(@CreationDate, CreationDate), DueDate = @DueDate, ReminderText = @ReminderText, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE ReminderID = @ReminderID;
