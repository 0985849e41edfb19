-- Stand-in for the stored procedure GetLatestDevicePrescriptionID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PrescriptionId FROM vDevicePrescription WHERE PatientID = @PatientID ORDER BY InteractionTime DESC, PrescriptionId DESC LIMIT 1) AS "@PrescriptionID";
