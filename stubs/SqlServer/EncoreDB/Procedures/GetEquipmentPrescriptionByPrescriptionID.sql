-- Stand-in for the stored procedure GetEquipmentPrescriptionByPrescriptionID (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vEquipmentPrescription
WHERE PrescriptionID = @PrescriptionID AND EquipmentTypeID = @EquipmentTypeID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
