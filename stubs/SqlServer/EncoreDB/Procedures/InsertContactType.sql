-- Stand-in for the stored procedure InsertContactType (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientContactType (CompanyID, Description, ContactTypeGUID, ExternalID, SortOrder)
VALUES (@CompanyID, @ContactTypeDescription, COALESCE(@ContactTypeGUID, NEWID()), @ExternalID, @SortOrder);
SELECT PatientContactTypeID AS "@ContactTypeID", ContactTypeGUID AS "@ContactTypeGUIDout" FROM PatientContactType WHERE PatientContactTypeID = last_insert_rowid();
