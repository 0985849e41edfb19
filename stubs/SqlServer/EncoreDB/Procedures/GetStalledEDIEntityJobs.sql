-- Stand-in for the stored procedure GetStalledEDIEntityJobs (SQLite SQL; conventions in ../../README.md).
-- Jobs in the given state (default: importing, code 2) not updated for @StalledMinutes minutes.
SELECT EDIEntityJobID AS ImportJobID FROM EDIEntityJob
WHERE EDIEntityJobStatusID = COALESCE(@EDIEntityJobStatus, 2)
    AND LastUpdate <= strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || @StalledMinutes || ' minutes')
ORDER BY EDIEntityJobID;
