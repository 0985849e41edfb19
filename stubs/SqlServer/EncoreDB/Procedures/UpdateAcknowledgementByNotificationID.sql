-- Stand-in for the stored procedure UpdateAcknowledgementByNotificationID (SQLite SQL; conventions in ../../README.md).
UPDATE Notifications SET Acknowledged = 1 - Acknowledged,
    AcknowledgementDate = CASE WHEN Acknowledged = 0 THEN strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') END, AcknowledgedBy = CASE WHEN Acknowledged = 0 THEN @Username END
WHERE NotificationID = @NotificationID AND (CompanyID = @CompanyID OR PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID)
    OR PatientID IN (SELECT p.PatientID FROM Patient p JOIN Person d ON d.PersonID = p.SleepDrID WHERE d.CompanyID = @CompanyID));
