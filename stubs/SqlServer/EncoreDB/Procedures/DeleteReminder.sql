-- Stand-in for the stored procedure DeleteReminder (SQLite SQL; conventions in ../../README.md).
UPDATE Reminder SET Deleted = 1, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE ReminderID = @ReminderID;
