-- Stand-in for the stored procedure GetEDIHighPriorityJobCountForJobSet (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "@JobCount" FROM EDIEntityJob j
WHERE j.CompanyID = @CompanyID AND j.Priority > 0
    AND j.EDIJobSetID = (SELECT EDIJobSetID FROM EDIEntityJob WHERE EDIEntityJobID = @EDIEntityJobID);
