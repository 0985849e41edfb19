-- Stand-in for the stored procedure InsertUploadScheduleLogEvent (SQLite SQL; conventions in ../../README.md).
INSERT INTO UploadScheduleLog (Token, TimeslotID, ActualUploaded, ScheduledStartDate, ActualStartDate, FinishDate, Walkin, SizeInBytes)
VALUES (@Token, @TimeslotID, @ActualUploaded, @ScheduledStartDate, @ActualStartDate, @FinishDate, @Walkin, @SizeInBytes);
UPDATE UploadSchedule SET QuantityUsed = QuantityUsed + @ActualUploaded
WHERE Token = @Token AND TimeslotID = @TimeslotID AND date(TimeslotDate) = date(@ScheduledStartDate);
