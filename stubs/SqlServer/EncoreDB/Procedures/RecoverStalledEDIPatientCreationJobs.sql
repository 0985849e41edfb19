-- Stand-in for the stored procedure RecoverStalledEDIPatientCreationJobs (SQLite SQL; conventions in ../../README.md).
UPDATE EDIPatientCreationJob SET StartTime = NULL
WHERE StartTime IS NOT NULL AND StartTime <= strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || @StalledMinutes || ' minutes');
SELECT changes() AS "@RowsAffected";
