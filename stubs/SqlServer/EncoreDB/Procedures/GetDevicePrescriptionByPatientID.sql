-- Stand-in for the stored procedure GetDevicePrescriptionByPatientID (SQLite SQL; conventions in ../../README.md).
-- The patient's latest device prescription.
SELECT * FROM vDevicePrescription WHERE PatientID = @PatientID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
ORDER BY InteractionTime DESC, PrescriptionId DESC LIMIT 1;
