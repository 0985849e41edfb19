-- Stand-in for the stored procedure GetEquipmentPrescriptionByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vEquipmentPrescription
WHERE InteractionID = @InteractionID AND EquipmentTypeID = @EquipmentTypeID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
