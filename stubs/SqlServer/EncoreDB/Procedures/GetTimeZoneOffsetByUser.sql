-- Stand-in for the stored procedure GetTimeZoneOffsetByUser (SQLite SQL; conventions in ../../README.md).
SELECT tz.Modifier AS "@Offset" FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN Office o ON o.OfficeID = p.OfficeID
JOIN TimeZone tz ON tz.TimeZoneID = o.TimeZoneID WHERE u.UserName = @Username;
