-- Stand-in for the stored procedure InsertHumidifierPrescription (SQLite SQL; conventions in ../../README.md).
-- An interaction of type 9, a replacement reminder when an increment is given (due that many days/weeks/months
-- after issue), and the prescription.
SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username) AS "@CompanyID", COALESCE(@IssuedOn, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')) AS "@IssuedOn";
INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime, LastUpdateTime, CreatedBy)
VALUES (COALESCE(lower(@InteractionGUID), NEWID()), @CompanyID, @PatientID, 9, @IssuedOn, COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @CreatedBy);
SELECT last_insert_rowid() AS "@InteractionID";
INSERT INTO Reminder (ReminderGUID, PatientID, CompanyID, CreationDate, DueDate, ReminderText, LastUpdateTime, Increment, DurationType, CreateById)
SELECT NEWID(), @PatientID, @CompanyID, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'),
    strftime('%Y-%m-%d %H:%M:%f', @IssuedOn, '+' || (@ReplacementIncrement * CASE @ReplacementDuration WHEN 2 THEN 7 ELSE 1 END) || CASE @ReplacementDuration WHEN 3 THEN ' months' ELSE ' days' END),
    @ReminderText, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @ReplacementIncrement, @ReplacementDuration, @CreatedBy
WHERE @ReplacementIncrement IS NOT NULL;
SELECT CASE WHEN @ReplacementIncrement IS NOT NULL THEN last_insert_rowid() END AS "@ReminderID";
INSERT INTO Prescriptions (InteractionID, CompanyID, PrescriptionTypeID, EquipmentID, SerialNumber, Comments, PrescribedBy, ReminderID)
VALUES (@InteractionID, @CompanyID, 2, @EquipmentID, @SerialNumber, @Comments, @PrescribedBy, @ReminderID);
SELECT p.PrescriptionID AS "@PrescriptionID", i.InteractionGUID AS "@InteractionGUIDout" FROM Prescriptions p
JOIN Interaction i ON i.InteractionID = p.InteractionID WHERE p.PrescriptionID = last_insert_rowid();
