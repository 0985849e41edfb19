-- Stand-in for the stored procedure DeleteRecalculationQueueItem (SQLite SQL; conventions in ../../README.md).
DELETE FROM PatientRecalculationQueue WHERE QueueID = @QueueID;
