-- Stand-in for the stored procedure UpdateMyDayItemsByPatientID (SQLite SQL; conventions in ../../README.md).
UPDATE Notifications SET Acknowledged = 1, AcknowledgementDate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), AcknowledgedBy = @Username
WHERE PatientID = @PatientID AND PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID OR SleepDrID IN (SELECT PersonID FROM Person WHERE CompanyID = @CompanyID)) AND Deleted = 0 AND (@Status = 'All' OR Acknowledged = 0)
    AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, Notifications.NotificationTypeID));
