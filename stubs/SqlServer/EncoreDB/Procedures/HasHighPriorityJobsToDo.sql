-- Stand-in for the stored procedure HasHighPriorityJobsToDo (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS "@Result" FROM UploadSchedule
WHERE HighPriorityRequest = 1 AND QuantityUsed < QuantityGranted;
