-- Stand-in for the stored procedure SR.UpdateSRNotifications (SQLite SQL; conventions in ../../README.md).
-- NotificationID 0 inserts (its GUID is the row's NotificationIdentity when NotificationGUID is empty); DELETED removes; else updates.
DELETE FROM SRNotification WHERE NotificationGUID IN (SELECT NotificationGUID FROM "@Notifications" WHERE DELETED = 1);
UPDATE SRNotification SET NotificationText = t.NotificationText, EffectiveDateRangeStart = t.EffectiveDateRangeStart, EffectiveDateRangeEnd = t.EffectiveDateRangeEnd
FROM "@Notifications" t
WHERE IFNULL(t.NotificationID, 0) <> 0 AND IFNULL(t.DELETED, 0) = 0 AND t.NotificationID = SRNotification.NotificationID;
INSERT INTO SRNotification (NotificationGUID, NotificationTypeID, PatientID, CompanyID, NotificationText, PatientOutreachGUID,
    EffectiveDateRangeStart, EffectiveDateRangeEnd, DateCreated)
SELECT CASE WHEN IFNULL(t.NotificationGUID, '00000000-0000-0000-0000-000000000000') = '00000000-0000-0000-0000-000000000000' THEN t.NotificationIdentity ELSE t.NotificationGUID END,
    t.NotificationTypeID, t.PatientID, t.CompanyID, t.NotificationText, t.PatientOutreachGUID, t.EffectiveDateRangeStart, t.EffectiveDateRangeEnd, strftime('%Y-%m-%d %H:%M:%f', 'now')
FROM "@Notifications" t
WHERE IFNULL(t.NotificationID, 0) = 0 AND IFNULL(t.DELETED, 0) = 0;
