-- Stand-in for the stored procedure GetNotificationDetailsForMyday (SQLite SQL; conventions in ../../README.md).
SELECT n.NotificationTypeID, n.NotificationText, n.NotificationID, n.DateCreated AS NotificationsDateCreated, n.PatientID,
    n.Deleted AS NotificationsDeleted, n.Acknowledged AS NotificationsAcknowledged, n.AcknowledgementDate AS NotificationsAcknowledgementDate
FROM Notifications n WHERE n.PatientID = @PatientID AND n.Deleted = 0 AND (@Status = 'All' OR n.Acknowledged = 0) AND @NotificationTypeID IN (0, n.NotificationTypeID)
ORDER BY n.DateCreated DESC, n.NotificationID DESC;
