-- Stand-in for the stored procedure GetUploadSchedule (SQLite SQL; conventions in ../../README.md).
SELECT TimeslotID, QuantityGranted, QuantityUsed FROM UploadSchedule
WHERE Token = @Token AND date(TimeslotDate) = date(@TimeslotDate) ORDER BY TimeslotID;
