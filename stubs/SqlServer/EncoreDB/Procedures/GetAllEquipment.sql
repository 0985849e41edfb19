-- Stand-in for the stored procedure GetAllEquipment (SQLite SQL; conventions in ../../README.md).
SELECT EquipmentID, Description FROM Equipment
WHERE CompanyID = @CompanyID AND EquipmentTypeID = @EquipmentTypeID AND Deleted = 0
ORDER BY Description;
