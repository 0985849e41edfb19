-- Stand-in for the stored procedure SR.DeleteMaskFromMaskQueue (SQLite SQL; conventions in ../../README.md).
DELETE FROM SRMaskQueue WHERE QueueID = @queueID;
