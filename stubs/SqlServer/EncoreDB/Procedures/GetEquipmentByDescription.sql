-- Stand-in for the stored procedure GetEquipmentByDescription (SQLite SQL; conventions in ../../README.md).
-- Without @CompanyID the user's company is searched.
SELECT EquipmentID, ExternalID, EquipmentGUID FROM Equipment
WHERE CompanyID = COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)) AND EquipmentTypeID = @EquipmentTypeID AND Description = @Description AND Deleted = 0
ORDER BY EquipmentID LIMIT 1;
