-- Stand-in for the stored procedure IsCMSComplianceAchieved (SQLite SQL; conventions in ../../README.md).
-- Achieved when recorded so, or when the best 30-day period reached 70 percent.
SELECT COALESCE((SELECT CMSComplianceAchieved = 1 OR COALESCE(CMSCompliancePercentage, 0) >= 70 FROM PatientSummarizedData WHERE PatientID = @PatientID), 0) AS "@Achieved";
