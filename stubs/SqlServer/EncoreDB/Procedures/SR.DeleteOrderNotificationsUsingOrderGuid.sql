-- Stand-in for the stored procedure SR.DeleteOrderNotificationsUsingOrderGuid (SQLite SQL; conventions in ../../README.md).
-- Order notifications (types 42, 43) point at the outreach the order came from.
DELETE FROM SRNotification WHERE CompanyID = @CompanyID AND NotificationTypeID IN (42, 43) AND PatientOutreachGUID IN (
    SELECT so.PatientOutreachGUID FROM SROrder so WHERE so.CompanyID = @CompanyID AND so.OrderGUID IN (SELECT ID FROM "@OrderGUIDs"));
