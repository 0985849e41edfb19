-- Stand-in for the stored procedure InsertFailedPatientRecalculation (SQLite SQL; conventions in ../../README.md).
INSERT INTO FailedPatientRecalculation (FailedQueueID, RetryQueueID, RecalculationTypeID, RecalculationAttempt, PatientID, CompanyID, StartTime,
    EndTime, DateCreated)
VALUES (@FailedQueueID, @RetryQueueID, @RecalculationTypeID, @RecalculationAttempt, @PatientID,
    COALESCE(@CompanyID, (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID)), @StartTime, @EndTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
