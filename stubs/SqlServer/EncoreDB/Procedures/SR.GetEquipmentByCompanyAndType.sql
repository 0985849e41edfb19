-- Stand-in for the stored procedure SR.GetEquipmentByCompanyAndType (SQLite SQL; conventions in ../../README.md).
-- The company's equipment of that type and the shared catalogue (CompanyID -1), with the company's IsObtedex setting.
SELECT e.EquipmentID, e.EquipmentGUID, e.Description, IFNULL(se.IsObtedex, 0) AS "IsObtedex::bit"
FROM Equipment e
LEFT JOIN SREquipment se ON se.EquipmentID = e.EquipmentID AND se.CompanyID = @CompanyID
WHERE e.CompanyID IN (@CompanyID, -1) AND e.EquipmentTypeID = @EquipmentTypeID
ORDER BY e.Description;
