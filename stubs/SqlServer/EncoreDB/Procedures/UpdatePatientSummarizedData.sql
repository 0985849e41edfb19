-- Stand-in for the stored procedure UpdatePatientSummarizedData (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientSummarizedData (PatientID) VALUES (@PatientID);
UPDATE PatientSummarizedData SET CMSComplianceAchieved = COALESCE(@CMSComplianceAchieved, CMSComplianceAchieved), LastUpdatedBy = @Username,
    Best30StartDate = COALESCE(@Best30StartDate, Best30StartDate), Best30EndDate = COALESCE(@Best30EndDate, Best30EndDate),
    CMSCompliancePercentage = COALESCE(@CMSCompliancePercentage, CMSCompliancePercentage)
WHERE PatientID = @PatientID;
