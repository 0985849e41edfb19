-- Stand-in for the stored procedure SR.GetSRNotificationsByUserAndType (SQLite SQL; conventions in ../../README.md).
-- The notifications of the listed types from the last @NumMonths months, for patients the user can see.
SELECT p.PatientID, p.PatientFirstName, p.PatientLastName, p.PatientMiddleName, p.HomePhone, n.NotificationID, n.NotificationGUID,
    n.NotificationTypeID, n.DateCreated, n.NotificationText, po.PatientOutreachID
FROM SRNotification n
JOIN vSRPatient p ON p.PatientID = n.PatientID
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
LEFT JOIN SRPatientOutreach po ON po.PatientOutreachGUID = n.PatientOutreachGUID
WHERE n.CompanyID = @CompanyID AND n.NotificationTypeID IN (SELECT ID FROM "@NotificationTypeIDs")
    AND n.DateCreated >= strftime('%Y-%m-%d %H:%M:%f', 'now', '-' || ABS(@NumMonths) || ' months')
ORDER BY n.DateCreated DESC, n.NotificationID DESC;
