-- Stand-in for the stored procedure GetTimeZoneOffsetByPatient (SQLite SQL; conventions in ../../README.md).
SELECT tz.Modifier AS "@Offset" FROM Person p JOIN Office o ON o.OfficeID = p.OfficeID JOIN TimeZone tz ON tz.TimeZoneID = o.TimeZoneID
WHERE p.PersonID = @PatientID;
