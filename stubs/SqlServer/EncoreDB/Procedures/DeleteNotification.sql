-- Stand-in for the stored procedure DeleteNotification (SQLite SQL; conventions in ../../README.md).
UPDATE Notifications SET Deleted = 1, AcknowledgedBy = COALESCE(AcknowledgedBy, @Username) WHERE NotificationID = @NotificationID;
