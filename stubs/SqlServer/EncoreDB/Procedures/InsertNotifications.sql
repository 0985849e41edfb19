-- Stand-in for the stored procedure InsertNotifications (SQLite SQL; conventions in ../../README.md).
INSERT INTO Notifications (NotificationTypeID, NotificationCategoryID, CompanyID, PatientID, NotificationText, DateCreated,
    EffectiveDateRangeStart, EffectiveDateRangeEnd)
SELECT NotificationTypeID, NotificationCategoryID, CompanyID, PatientID, NotificationText, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), EffectiveDateRangeStart, EffectiveDateRangeEnd
FROM "@tblNotifications";
