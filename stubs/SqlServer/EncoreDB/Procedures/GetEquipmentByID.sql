-- Stand-in for the stored procedure GetEquipmentByID (SQLite SQL; conventions in ../../README.md).
SELECT EquipmentID, Description, ExternalID AS ExternalId FROM Equipment WHERE EquipmentID = @EquipmentID;
