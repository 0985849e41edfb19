-- Stand-in for the stored procedure GetTimeZones (SQLite SQL; conventions in ../../README.md).
SELECT TimeZoneID, Description, Modifier FROM TimeZone ORDER BY TimeZoneID;
