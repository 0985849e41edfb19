-- Stand-in for the stored procedure InsertReminder (SQLite SQL; conventions in ../../README.md).
SELECT COALESCE(@ReminderGUID, NEWID()) AS "@NewGUID";
INSERT INTO Reminder (ReminderGUID, PatientID, CompanyID, CreationDate, DueDate, Completed, ReminderText, CompletedDate, LastUpdateTime, Deleted, CreateById)
VALUES (@NewGUID, @PatientID, COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)), COALESCE(@CreationDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @DueDate, COALESCE(@Completed, 0),
    @ReminderText, @CompletedDate, COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), COALESCE(@Deleted, 0), COALESCE(@CreateById, (SELECT UserID FROM Users WHERE UserName = @Username)));
SELECT last_insert_rowid() AS "@ReminderID", @NewGUID AS "@ReminderGUIDout";
