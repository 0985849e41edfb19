-- Stand-in for the stored procedure InsertNote (SQLite SQL; conventions in ../../README.md).
SELECT NEWID() AS "@NoteGUIDOut";
INSERT INTO Notes (NoteGUID, PatientID, NoteTypeID, NoteText, toUserID, fromUserID, DateCreated, CreatedBy)
VALUES (@NoteGUIDOut, @PatientID, @NoteTypeID, @NoteText, @toUserID, COALESCE(@fromUserID, (SELECT UserID FROM Users WHERE UserName = @Username)), COALESCE(@DateCreated, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')), @Username);
SELECT last_insert_rowid() AS "@NoteID";
