-- Stand-in for the stored procedure InsertInteraction (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT InteractionID FROM Interaction WHERE InteractionGUID = @InteractionGUID) AS "@ExistingID";
UPDATE Interaction SET InteractionTime = COALESCE(@InteractionTime, InteractionTime), LastUpdateTime = COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')),
    CreatedBy = COALESCE(@CreatedBy, CreatedBy)
WHERE InteractionID = @ExistingID;
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
SELECT COALESCE(@InteractionGUID, NEWID()), (SELECT CompanyID FROM Users WHERE UserName = @Username), @PatientID, @InteractionTypeID,
    COALESCE(@InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @CreatedBy
WHERE @ExistingID IS NULL;
SELECT InteractionID AS "@InteractionID", InteractionGUID AS "@InteractionGUIDout" FROM Interaction
WHERE InteractionID = COALESCE(@ExistingID, last_insert_rowid());
