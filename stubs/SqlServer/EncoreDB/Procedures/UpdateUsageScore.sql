-- Stand-in for the stored procedure UpdateUsageScore (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientSummarizedData (PatientID, UsagePercentage, UsageDays, LastUpdatedBy) VALUES (@PatientID, @UsagePercentage, @UsageDays, @UserName)
ON CONFLICT (PatientID) DO UPDATE SET UsagePercentage = excluded.UsagePercentage, UsageDays = excluded.UsageDays, LastUpdatedBy = excluded.LastUpdatedBy;
