-- Stand-in for the stored procedure InsertPhoneInCompliance (SQLite SQL; conventions in ../../README.md).
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (NEWID(), (SELECT CompanyID FROM Users WHERE UserName = @Username), @PatientID, @InteractionTypeID,
    COALESCE(@InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO PhoneInCompliance (InteractionID, CompanyID, TherapyStartDate, TotalBlowerHours, TotalSessions4Hours, TotalTherapyHours, Checksum,
    HumidifierSettings, TherapyHours7DayAvg, TherapyHours30DayAvg, Sessions4HoursIn7Days, Sessions4HoursIn30Days)
SELECT @InteractionID, CompanyID, @TherapyStartDate, @TotalBlowerHours, @TotalSessions4Hours, @TotalTherapyHours, @Checksum,
    @HumidifierSettings, @TherapyHours7DayAvg, @TherapyHours30DayAvg, @Sessions4HoursIn7Days, @Sessions4HoursIn30Days
FROM Interaction WHERE InteractionID = @InteractionID;
SELECT InteractionGUID AS "@InteractionGUIDout" FROM Interaction WHERE InteractionID = @InteractionID;
