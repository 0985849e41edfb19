-- Stand-in for the stored procedure InsertEDIJobSet (SQLite SQL; conventions in ../../README.md).
INSERT INTO EDIJobSet (CompanyID, Username, EDIJobStatusID, DataSourceName, EDIVersion, MachineID, CreatedDate, LastUpdate, EDIDataSourceTypeID)
VALUES (@CompanyId, @UserName, 1, @DataSourceName, @EDIVersion, @MachineId, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @EDIDataSourceTypeID);
SELECT last_insert_rowid() AS "@EDIJobSetId";
