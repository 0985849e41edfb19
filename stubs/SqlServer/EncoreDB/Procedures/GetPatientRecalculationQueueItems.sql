-- Stand-in for the stored procedure GetPatientRecalculationQueueItems (SQLite SQL; conventions in ../../README.md).
-- Locks and returns up to @JobCount unlocked items of precedence @Priority or more urgent (lower), oldest first. With @Versioned only
-- the newest item of a patient and type is taken (older ones are covered by it).
SELECT strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') AS "@Now";
UPDATE PatientRecalculationQueue SET Locked = 1, LockedTime = @Now
WHERE QueueID IN (SELECT q.QueueID FROM PatientRecalculationQueue q
                  WHERE q.Locked = 0 AND q.Precedence <= @Priority
                      AND (COALESCE(@Versioned, 0) = 0 OR NOT EXISTS (SELECT 1 FROM PatientRecalculationQueue n
                          WHERE n.PatientID = q.PatientID AND n.RecalculationTypeID = q.RecalculationTypeID AND n.QueueID > q.QueueID))
                  ORDER BY q.Precedence, q.QueueID
                  LIMIT @JobCount);
SELECT QueueID, Precedence, PatientID, CompanyID, RecalculationTypeID, RecalculationAttempt, StartTime, EndTime, Locked FROM PatientRecalculationQueue WHERE Locked = 1 AND LockedTime = @Now ORDER BY Precedence, QueueID;
