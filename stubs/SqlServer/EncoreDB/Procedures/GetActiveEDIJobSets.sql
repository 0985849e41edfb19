-- Stand-in for the stored procedure GetActiveEDIJobSets (SQLite SQL; conventions in ../../README.md).
SELECT EDIJobSetID, CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, UserNotified, EDIEntityJobCount, EDIDataSourceTypeID FROM EDIJobSet WHERE CompanyID = @CompanyId AND EDIJobStatusID NOT IN (7, 8, 9, 10) ORDER BY EDIJobSetID;
