-- Stand-in for the stored procedure DeleteEquipment (SQLite SQL; conventions in ../../README.md).
-- Prescriptions keep pointing at the item, so it is marked deleted.
UPDATE Equipment SET Deleted = 1 WHERE EquipmentID = @EquipmentID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
