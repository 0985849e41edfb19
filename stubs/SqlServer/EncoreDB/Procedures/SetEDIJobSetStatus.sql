-- Stand-in for the stored procedure SetEDIJobSetStatus (SQLite SQL; conventions in ../../README.md).
UPDATE EDIJobSet SET EDIJobStatusID = @EDIJobSetStatusID, MachineID = @MachineID, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIJobSetID = @EDIJobSetID;
