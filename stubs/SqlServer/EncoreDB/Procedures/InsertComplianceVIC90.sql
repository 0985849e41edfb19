-- Stand-in for the stored procedure InsertComplianceVIC90 (SQLite SQL; conventions in ../../README.md).
-- A VIC90 interaction has InteractionTypeID 14.
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (NEWID(), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, 14,
    COALESCE(@InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @CreatedBy);
SELECT InteractionID AS "@InteractionID", InteractionGUID AS "@InteractionGUIDout" FROM Interaction WHERE InteractionID = last_insert_rowid();
INSERT INTO ComplianceVIC90 (InteractionID, CompanyID, VIC90Code, ProvidedBy, RecordedBy, CompliantDays, DaysWithUsage, StartDate, EndDate,
    Best30StartDate, Best30EndDate, Best30CompliantDays, AverageTherapyHoursPerDay, AverageCode, RangeAchieved)
SELECT InteractionID, CompanyID, @VIC90Code, @ProvidedBy, @RecordedBy, @CompliantDays, @DaysWithUsage, @StartDate, @EndDate,
    @Best30StartDate, @Best30EndDate, @Best30CompliantDays, @AverageTherapyHoursPerDay, COALESCE(@AverageCode, 0), COALESCE(@RangeAchieved, 0)
FROM Interaction WHERE InteractionID = @InteractionID;
