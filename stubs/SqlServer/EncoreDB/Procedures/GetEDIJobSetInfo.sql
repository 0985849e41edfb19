-- Stand-in for the stored procedure GetEDIJobSetInfo (SQLite SQL; conventions in ../../README.md).
SELECT EDIJobSetID, CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, UserNotified, EDIEntityJobCount, EDIDataSourceTypeID FROM EDIJobSet WHERE EDIJobSetID = @JobSetID;
