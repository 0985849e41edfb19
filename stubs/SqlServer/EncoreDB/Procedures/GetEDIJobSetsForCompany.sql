-- Stand-in for the stored procedure GetEDIJobSetsForCompany (SQLite SQL; conventions in ../../README.md).
SELECT EDIJobSetID, CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, UserNotified, EDIEntityJobCount, EDIDataSourceTypeID FROM EDIJobSet WHERE CompanyID = @CompanyId ORDER BY EDIJobSetID;
