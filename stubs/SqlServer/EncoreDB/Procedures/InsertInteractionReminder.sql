-- Stand-in for the stored procedure InsertInteractionReminder (SQLite SQL; conventions in ../../README.md).
INSERT INTO InteractionReminderResolution (InteractionID, ReminderID, CreatedBy) VALUES (@InteractionID, @ReminderID, @Username);
