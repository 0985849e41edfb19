-- Stand-in for the stored procedure AddPatientToRecalculationQueue (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientRecalculationQueue (Precedence, PatientID, CompanyID, RecalculationTypeID, RecalculationAttempt, StartTime, EndTime, CreatedBy, DateCreated)
SELECT @Precedence, @PatientID, (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @RecalculationTypeID, COALESCE(@RecalculationAttempt, 0),
    @StartTime, @EndTime, @Username, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime');
SELECT last_insert_rowid() AS "@QueueID";
