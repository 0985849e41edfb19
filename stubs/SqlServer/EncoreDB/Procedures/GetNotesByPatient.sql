-- Stand-in for the stored procedure GetNotesByPatient (SQLite SQL; conventions in ../../README.md).
SELECT NoteID, NoteTypeID, NoteText, fromUserID, toUserID, DateCreated FROM Notes WHERE PatientID = @PatientID ORDER BY DateCreated, NoteID;
