-- Stand-in for the stored procedure DeleteNotificationsBULK (SQLite SQL; conventions in ../../README.md).
UPDATE Notifications SET Deleted = 1 WHERE NotificationID IN (SELECT ID FROM "@NotificationIDs");
