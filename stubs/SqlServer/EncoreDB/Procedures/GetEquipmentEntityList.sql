-- Stand-in for the stored procedure GetEquipmentEntityList (SQLite SQL; conventions in ../../README.md).
SELECT EquipmentGUID, Description, EquipmentTypeID, Deleted, ExternalID FROM Equipment WHERE CompanyID = @CompanyId ORDER BY Description;
