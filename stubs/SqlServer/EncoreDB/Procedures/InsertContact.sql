-- Stand-in for the stored procedure InsertContact (SQLite SQL; conventions in ../../README.md).
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (NEWID(), COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)), @PatientID, 5, COALESCE(@InteractionTime, @ContactDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')),
    COALESCE(@CreatedBy, (SELECT UserID FROM Users WHERE UserName = @Username)));
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO PatientContact (InteractionID, PatientContactTypeID, ContactReasonID, Notes, ContactDate)
VALUES (@InteractionID, @PatientContactTypeID, @ContactReasonID, @Notes, COALESCE(@ContactDate, @InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')));
SELECT InteractionGUID AS "@InteractionGUIDout" FROM Interaction WHERE InteractionID = @InteractionID;
