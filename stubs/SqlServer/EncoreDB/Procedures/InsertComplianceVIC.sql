-- Stand-in for the stored procedure InsertComplianceVIC (SQLite SQL; conventions in ../../README.md).
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (NEWID(), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, @InteractionTypeID,
    COALESCE(@InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @CreatedBy);
SELECT InteractionID AS "@InteractionID", InteractionGUID AS "@InteractionGUIDout" FROM Interaction WHERE InteractionID = last_insert_rowid();
INSERT INTO ComplianceVIC (InteractionID, CompanyID, DaysMoreThan4Hours, Checkcode, ProvidedBy, RecordedBy, StartDateFromDevice)
SELECT InteractionID, CompanyID, @DaysMoreThan4Hours, @Checkcode, @ProvidedBy, @RecordedBy, @StartDateFromDevice FROM Interaction WHERE InteractionID = @InteractionID;
