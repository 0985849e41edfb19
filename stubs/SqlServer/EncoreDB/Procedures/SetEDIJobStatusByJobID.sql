-- Stand-in for the stored procedure SetEDIJobStatusByJobID (SQLite SQL; conventions in ../../README.md).
UPDATE EDIEntityJob SET EDIEntityJobStatusID = @EDIEntityJobStatusID, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIEntityJobID = @EDIEntityJobID;
