-- Stand-in for the stored procedure GetStalledRecalculationJobs (SQLite SQL; conventions in ../../README.md).
-- Items locked longer than @TimeOutInHours.
SELECT QueueID, Precedence, PatientID, CompanyID, RecalculationTypeID, RecalculationAttempt, StartTime, EndTime, Locked FROM PatientRecalculationQueue
WHERE Locked = 1 AND LockedTime < strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || @TimeOutInHours || ' hours')
ORDER BY QueueID;
