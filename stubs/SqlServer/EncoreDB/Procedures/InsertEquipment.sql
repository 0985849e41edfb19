-- Stand-in for the stored procedure InsertEquipment (SQLite SQL; conventions in ../../README.md).
-- Without @CompanyID the item goes to the user's company.
INSERT INTO Equipment (EquipmentGUID, CompanyID, EquipmentTypeID, Description, Deleted, ExternalID, SortOrder)
VALUES (COALESCE(lower(@EquipmentGUID), NEWID()), COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)), @EquipmentTypeID, @Description, COALESCE(@Deleted, 0), @ExternalID, @SortOrder);
SELECT EquipmentID AS "@EquipmentID", EquipmentGUID AS "@EquipmentGUIDout" FROM Equipment WHERE EquipmentID = last_insert_rowid();
