-- Stand-in for the stored procedure GetPatientItemDetailCount (SQLite SQL; conventions in ../../README.md).
SELECT 1 AS "TypeID::int", n.NotificationTypeID AS "SubTypeID::int", COUNT(*) AS "TotalCount::int", SUM(1 - n.Acknowledged) AS "UnreadCount::int"
FROM Notifications n WHERE n.PatientID = @PatientID AND n.Deleted = 0 AND (@Status = 'All' OR n.Acknowledged = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 1 AND s.SubTypeID IN (0, n.NotificationTypeID))
GROUP BY n.NotificationTypeID
UNION ALL
SELECT 2, 0, c, u FROM (SELECT COUNT(*) AS c, SUM(1 - r.Completed) AS u FROM Reminder r
    WHERE r.PatientID = @PatientID AND r.Deleted = 0 AND (@Status = 'All' OR r.Completed = 0) AND EXISTS (SELECT 1 FROM "@TypeAndSubType" s WHERE s.TypeID = 2)) WHERE c > 0;
