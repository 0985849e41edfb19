-- Stand-in for the stored procedure GetNotificationDetails (SQLite SQL; conventions in ../../README.md).
SELECT NotificationTypeID, NotificationEventID, NotificationCategoryID FROM NotificationTypes WHERE NotificationTypeID = @NotificationTypeID;
