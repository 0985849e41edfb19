-- Stand-in for the stored procedure GetEDIEntityJobStatus (SQLite SQL; conventions in ../../README.md).
SELECT EDIEntityJobStatusID AS "@EDIJobStatus", EDIJobSetID AS "@EDIJobSetID" FROM EDIEntityJob
WHERE EDIEntityJobID = @EDIEntityJobID AND MachineID = @MachineID;
