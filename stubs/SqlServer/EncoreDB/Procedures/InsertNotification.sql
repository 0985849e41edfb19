-- Stand-in for the stored procedure InsertNotification (SQLite SQL; conventions in ../../README.md).
INSERT INTO Notifications (NotificationTypeID, NotificationCategoryID, CompanyID, PatientID, UserName, NotificationText, DateCreated,
    EffectiveDateRangeStart, EffectiveDateRangeEnd)
VALUES (@NotificationTypeID, (SELECT NotificationCategoryID FROM NotificationTypes WHERE NotificationTypeID = @NotificationTypeID),
    COALESCE(@CompanyID, (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID)), @PatientID, @Username, @NotificationText, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'),
    @EffectiveDateRangeStart, @EffectiveDateRangeEnd);
SELECT NotificationID AS "@NotificationID", DateCreated AS "@DateCreated" FROM Notifications WHERE NotificationID = last_insert_rowid();
