-- Stand-in for the stored procedure UpdateQuickAndUsageScore (SQLite SQL; conventions in ../../README.md).
-- @CompanyID defaults to the patient's company; a patient of another company is not updated.
INSERT INTO PatientSummarizedData (PatientID, UsagePercentage, UsageDays, QuickScore, LastUpdatedBy)
SELECT PatientID, @UsagePercentage, @UsageDays, @QuickScore, @UserName FROM Patient WHERE PatientID = @PatientID AND CompanyID = COALESCE(@CompanyID, CompanyID)
ON CONFLICT (PatientID) DO UPDATE SET UsagePercentage = excluded.UsagePercentage, UsageDays = excluded.UsageDays, QuickScore = excluded.QuickScore,
    LastUpdatedBy = excluded.LastUpdatedBy;
