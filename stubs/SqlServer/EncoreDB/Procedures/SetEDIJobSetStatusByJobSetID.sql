-- Stand-in for the stored procedure SetEDIJobSetStatusByJobSetID (SQLite SQL; conventions in ../../README.md).
UPDATE EDIJobSet SET EDIJobStatusID = @EDIJobSetStatusID, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIJobSetID = @EDIJobSetID;
