-- Stand-in for the stored procedure UnlockRecalculationQueueItems (SQLite SQL; conventions in ../../README.md).
UPDATE PatientRecalculationQueue SET Locked = 0, LockedTime = NULL WHERE QueueID IN (SELECT ID FROM "@QueueIDs");
