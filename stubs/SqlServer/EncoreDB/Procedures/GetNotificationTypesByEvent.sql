-- Stand-in for the stored procedure GetNotificationTypesByEvent (SQLite SQL; conventions in ../../README.md).
SELECT NotificationTypeID FROM NotificationTypes WHERE NotificationEventID = @NotificationEventID ORDER BY NotificationTypeID;
