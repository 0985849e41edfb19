-- Stand-in for the stored procedure InsertRDASInteraction (SQLite SQL; conventions in ../../README.md).
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (COALESCE(@InteractionGUID, NEWID()), (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), @PatientID, @InteractionTypeID,
    COALESCE(@InteractionTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO Download (InteractionID, CompanyID, DownloadSourceID, FormatID, UnitSerial, UnitModel, DeviceFirmwareVersion, EncoreID,
    FirstSessionTime, LastSessionTime, MaxAppSessionID, LastUnitModeID, DateCreated)
SELECT InteractionID, CompanyID, @DownloadSourceID, @FormatID, @UnitSerial, @UnitModel, @DeviceFirmwareVersion, @EncoreID,
    @FirstSessionTime, @LastSessionTime, @MaxAppSessionID, @LastUnitModeID, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
FROM Interaction WHERE InteractionID = @InteractionID;
