-- Stand-in for the stored procedure UpdatePatientSummarizedData (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientSummarizedData (PatientID) VALUES (@PatientID);
UPDATE PatientSummarizedData SET CMSComplianceAchieved = COALESCE(@CMSComplianceAchieved, CMSComplianceAchieved), LastUpdatedBy = @Username,
    Best30StartDate = COALESCE(@Best30StartDate, Best30StartDate), Best30EndDate = COALESCE(@Best30EndDate, Best30EndDate),
    CMSCompliancePercentage = COALESCE(@CMSCompliancePercentage, CMSCompliancePercentage),
    PressureMin = COALESCE(@PressureMin, PressureMin), PressureMax = COALESCE(@PressureMax, PressureMax), Auto = COALESCE(@Auto, Auto),
    LastUnitModeID = COALESCE(@LastUnitModeID, LastUnitModeID), LastDevicePrescriptionID = COALESCE(@LastDevicePrescriptionID, LastDevicePrescriptionID),
    LastSecondaryUnitModeID = CASE WHEN @LastDevicePrescriptionID IS NOT NULL THEN @LastSecondaryUnitModeID ELSE LastSecondaryUnitModeID END
WHERE PatientID = @PatientID;
