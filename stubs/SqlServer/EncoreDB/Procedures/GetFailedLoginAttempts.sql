-- Stand-in for the stored procedure GetFailedLoginAttempts (SQLite SQL; conventions in ../../README.md).
SELECT AttemptDate FROM FailedLogin WHERE Username = @Username ORDER BY AttemptDate;
