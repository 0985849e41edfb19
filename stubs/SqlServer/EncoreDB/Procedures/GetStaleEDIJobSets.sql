-- Stand-in for the stored procedure GetStaleEDIJobSets (SQLite SQL; conventions in ../../README.md).
SELECT EDIJobSetID, CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, UserNotified, EDIEntityJobCount, EDIDataSourceTypeID FROM EDIJobSet
WHERE EDIJobStatusID NOT IN (7, 8, 9, 10) AND LastUpdate < strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || @DaysOfStaleness || ' days') ORDER BY EDIJobSetID;
