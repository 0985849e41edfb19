-- Stand-in for the stored procedure UpdateEquipment (SQLite SQL; conventions in ../../README.md).
UPDATE Equipment SET ExternalID = @ExternalID WHERE EquipmentID = @EquipmentID AND CompanyID = @CompanyID;
