-- Stand-in for the stored procedure GetEligibleForBiLevelTrialStatus (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM PatientBiLevelTrial WHERE PatientID = @PatientID AND Candidate = 1 AND Active = 0 AND ExpirationDate IS NULL) AS "@Eligible";
