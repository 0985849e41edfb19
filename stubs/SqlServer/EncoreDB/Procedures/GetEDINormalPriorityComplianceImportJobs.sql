-- Stand-in for the stored procedure GetEDINormalPriorityComplianceImportJobs (SQLite SQL; conventions in ../../README.md).
SELECT c.EDIEntityJobID AS JobID FROM EDIComplianceImportJob c JOIN EDIEntityJob j ON j.EDIEntityJobID = c.EDIEntityJobID
WHERE j.Priority = 0 ORDER BY c.CreateDate, c.EDIEntityJobID LIMIT @JobCount;
