-- Stand-in for the stored procedure GetDevicePrescriptionByPrescriptionID (SQLite SQL; conventions in ../../README.md).
SELECT * FROM vDevicePrescription WHERE PrescriptionId = @PrescriptionID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
