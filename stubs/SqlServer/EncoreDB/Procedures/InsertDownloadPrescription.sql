-- Stand-in for the stored procedure InsertDownloadPrescription (SQLite SQL; conventions in ../../README.md).
INSERT INTO DownloadPrescription (DownloadInteractionID, PrescriptionInteractionID, CompanyID, CreatedBy)
VALUES (@downloadInteractionID, @prescriptionInteractionID, @companyID, @userName);
