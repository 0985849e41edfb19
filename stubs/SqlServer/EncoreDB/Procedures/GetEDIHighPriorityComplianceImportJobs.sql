-- Stand-in for the stored procedure GetEDIHighPriorityComplianceImportJobs (SQLite SQL; conventions in ../../README.md).
SELECT c.EDIEntityJobID AS JobID FROM EDIComplianceImportJob c JOIN EDIEntityJob j ON j.EDIEntityJobID = c.EDIEntityJobID
WHERE j.Priority > 0 ORDER BY j.Priority DESC, c.CreateDate, c.EDIEntityJobID LIMIT @JobCount;
