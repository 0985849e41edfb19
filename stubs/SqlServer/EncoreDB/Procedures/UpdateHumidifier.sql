-- Stand-in for the stored procedure UpdateHumidifier (SQLite SQL; conventions in ../../README.md).
UPDATE Equipment SET Description = @Description, ExternalID = @ExternalID WHERE EquipmentID = @EquipmentID AND EquipmentTypeID = 2;
