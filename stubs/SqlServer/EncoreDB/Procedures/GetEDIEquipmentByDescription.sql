-- Stand-in for the stored procedure GetEDIEquipmentByDescription (SQLite SQL; conventions in ../../README.md).
SELECT EquipmentID, EquipmentGUID FROM Equipment
WHERE CompanyID = CAST(@CompanyID AS INTEGER) AND EquipmentTypeID = @EquipmentTypeID AND Description = @Description AND Deleted = 0
ORDER BY EquipmentID;
