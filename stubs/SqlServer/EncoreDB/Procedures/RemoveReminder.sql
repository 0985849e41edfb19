-- Stand-in for the stored procedure RemoveReminder (SQLite SQL; conventions in ../../README.md).
UPDATE Reminder SET Completed = 1, CompletedDate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE ReminderID = @ReminderID;
