-- Stand-in for the stored procedure SetEDIJobStatus (SQLite SQL; conventions in ../../README.md).
UPDATE EDIEntityJob SET EDIEntityJobStatusID = @EDIEntityJobStatusID, MachineID = @MachineID, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE EDIEntityJobID = @EDIEntityJobID;
