-- Stand-in for the stored procedure UpdatePatientSummarizedData (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientSummarizedData (PatientID) VALUES (@PatientID);
UPDATE PatientSummarizedData SET CMSComplianceAchieved = COALESCE(@CMSComplianceAchieved, CMSComplianceAchieved), LastUpdatedBy = @Username
WHERE PatientID = @PatientID;
