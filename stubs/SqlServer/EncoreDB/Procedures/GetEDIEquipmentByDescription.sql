-- Stand-in for the stored procedure GetEDIEquipmentByDescription (SQLite SQL; conventions in ../../README.md).
-- Own equipment first, then the shared list (no company).
SELECT EquipmentID, EquipmentGUID FROM Equipment
WHERE (CompanyID = CAST(@CompanyID AS INTEGER) OR CompanyID IS NULL) AND EquipmentTypeID = @EquipmentTypeID AND Description = @Description AND Deleted = 0
ORDER BY CompanyID IS NULL, EquipmentID;
