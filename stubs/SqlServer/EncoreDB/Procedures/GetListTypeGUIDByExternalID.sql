-- Stand-in for the stored procedure GetListTypeGUIDByExternalID (SQLite SQL; conventions in ../../README.md).
SELECT EquipmentID AS "@RecordID", EquipmentGUID AS "@GUID" FROM Equipment
WHERE CompanyID = @CompanyID AND EquipmentTypeID = @ListTypeID AND ExternalID = @ExternalID AND Deleted = 0 ORDER BY EquipmentID LIMIT 1;
