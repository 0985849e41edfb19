-- Stand-in for the stored procedure GetEDIJobsPendingCompliance (SQLite SQL; conventions in ../../README.md).
SELECT EDIEntityJobID, EDIJobSetID, EntityIdentifier, EDIEntityJobStatusID FROM EDIEntityJob
WHERE EDIJobSetID = @EDIJobSetID AND MachineID = @MachineId AND EDIEntityJobStatusID = 3 ORDER BY EDIEntityJobID;
