-- Stand-in for the stored procedure DeleteReminderGroup (SQLite SQL; conventions in ../../README.md).
DELETE FROM ReminderTemplate WHERE ReminderGroupID = @ReminderGroupID;
DELETE FROM ReminderGroup WHERE ReminderGroupID = @ReminderGroupID;
