-- Stand-in for the stored procedure GetJobStatusCounts (SQLite SQL; conventions in ../../README.md).
SELECT EDIEntityJobStatusID, COUNT(*) AS JobCount FROM EDIEntityJob WHERE EDIJobSetID = @EDIJobSetID GROUP BY EDIEntityJobStatusID;
