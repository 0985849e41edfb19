-- Stand-in for the stored procedure GetEDIMappingJobSet (SQLite SQL; conventions in ../../README.md).
-- Newest job set that is still running.
SELECT EDIJobSetID, CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, UserNotified, EDIEntityJobCount, EDIDataSourceTypeID FROM EDIJobSet WHERE CompanyID = @CompanyID AND EDIJobStatusID NOT IN (7, 8, 9, 10) ORDER BY EDIJobSetID DESC LIMIT 1;
