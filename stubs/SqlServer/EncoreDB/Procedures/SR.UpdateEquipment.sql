-- Stand-in for the stored procedure SR.UpdateEquipment (SQLite SQL; conventions in ../../README.md).
INSERT INTO SREquipment (CompanyID, EquipmentID, IsObtedex)
SELECT CompanyID, EquipmentID, IsObtedex FROM "@EquipmentsInfo" WHERE true
ON CONFLICT (CompanyID, EquipmentID) DO UPDATE SET IsObtedex = excluded.IsObtedex;
