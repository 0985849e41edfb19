-- Stand-in for the stored procedure GetPatientIDByPrescription (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT PatientID FROM Prescription WHERE PrescriptionID = @PrescriptionID) AS "@PatientID";
