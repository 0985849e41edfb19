-- Stand-in for the stored procedure InsertContactReason (SQLite SQL; conventions in ../../README.md).
INSERT INTO ContactReason (CompanyID, Description, ContactReasonGUID, ExternalID, SortOrder)
VALUES (@CompanyID, @Description, COALESCE(@ContactReasonGUID, NEWID()), @ExternalID, @SortOrder);
SELECT ContactReasonID AS "@ReasonID", ContactReasonGUID AS "@ContactReasonGUIDout" FROM ContactReason WHERE ContactReasonID = last_insert_rowid();
