-- Stand-in for the stored procedure GetEquipmentPrescriptionByPatientId (SQLite SQL; conventions in ../../README.md).
-- The patient's latest prescription of the equipment type.
SELECT * FROM vEquipmentPrescription
WHERE PatientID = @PatientID AND EquipmentTypeID = @EquipmentTypeID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY InteractionTime DESC, PrescriptionID DESC LIMIT 1;
