-- Stand-in for the stored procedure GetPatientDetailsForNotifications (SQLite SQL; conventions in ../../README.md).
SELECT p.StartOfDayHour, u.UserName AS ClinicianUsername, COALESCE(tz.Modifier, 0) AS "TimeZoneOffset::float"
FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID LEFT JOIN Users u ON u.UserID = p.ClinicianID
    LEFT JOIN Office o ON o.OfficeID = pe.OfficeID LEFT JOIN TimeZone tz ON tz.TimeZoneID = o.TimeZoneID
WHERE p.PatientID = @PatientID;
