-- Stand-in for the stored procedure GetJobSetsThatNeedMarkedAsCompleted (SQLite SQL; conventions in ../../README.md).
-- Running sets whose jobs have all finished (no job not imported, importing, pending or having compliance).
SELECT s.EDIJobSetID FROM EDIJobSet s
WHERE s.EDIJobStatusID NOT IN (7, 8, 9, 10) AND EXISTS (SELECT 1 FROM EDIEntityJob j WHERE j.EDIJobSetID = s.EDIJobSetID)
    AND NOT EXISTS (SELECT 1 FROM EDIEntityJob j WHERE j.EDIJobSetID = s.EDIJobSetID AND j.EDIEntityJobStatusID IN (1, 2, 3, 4, 5))
ORDER BY s.EDIJobSetID;
