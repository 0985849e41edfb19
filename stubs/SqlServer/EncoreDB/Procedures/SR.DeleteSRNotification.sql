-- Stand-in for the stored procedure SR.DeleteSRNotification (SQLite SQL; conventions in ../../README.md).
DELETE FROM SRNotification WHERE CompanyID = @CompanyID AND NotificationGUID = @NotificationGUID
    AND PatientID IN (SELECT p.PatientID FROM vSRPatient p JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND (u.OfficeID IS NULL OR u.OfficeID = p.OfficeID));
