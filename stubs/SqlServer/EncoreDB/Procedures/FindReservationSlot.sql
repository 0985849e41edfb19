-- Stand-in for the stored procedure FindReservationSlot (SQLite SQL; conventions in ../../README.md).
-- The first timeslot at or after the start that has room; the reservation is granted from it.
SELECT TimeslotID AS "@TimeslotID", TimeslotDate AS "@TimeslotDate" FROM UploadTimeslot
WHERE QuantityAvailable > 0 AND (date(TimeslotDate) > date(@StartTimeslotDate) OR (date(TimeslotDate) = date(@StartTimeslotDate) AND TimeslotID >= @StartTimeslotID))
ORDER BY TimeslotDate, TimeslotID LIMIT 1;
UPDATE UploadTimeslot SET QuantityAvailable = QuantityAvailable - 1 WHERE TimeslotID = @TimeslotID AND date(TimeslotDate) = date(@TimeslotDate);
INSERT INTO UploadSchedule (Token, TimeslotID, TimeslotDate, QuantityGranted, HighPriorityRequest)
SELECT @Token, @TimeslotID, @TimeslotDate, 0, @HighPriorityRequest WHERE @TimeslotID IS NOT NULL
    AND NOT EXISTS (SELECT 1 FROM UploadSchedule WHERE Token = @Token AND TimeslotID = @TimeslotID AND date(TimeslotDate) = date(@TimeslotDate));
UPDATE UploadSchedule SET QuantityGranted = QuantityGranted + 1 WHERE Token = @Token AND TimeslotID = @TimeslotID AND date(TimeslotDate) = date(@TimeslotDate);
