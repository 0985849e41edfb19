-- Stand-in for the stored procedure UpdateAccessory (SQLite SQL; conventions in ../../README.md).
UPDATE Equipment SET Description = @Description, ExternalID = @ExternalID WHERE EquipmentID = @EquipmentID AND EquipmentTypeID = 3;
