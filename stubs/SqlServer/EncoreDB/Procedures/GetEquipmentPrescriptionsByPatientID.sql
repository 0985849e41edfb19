-- Stand-in for the stored procedure GetEquipmentPrescriptionsByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vEquipmentPrescription
WHERE PatientID = @PatientID AND EquipmentTypeID = @EquipmentTypeID ORDER BY InteractionTime DESC, PrescriptionID DESC;
