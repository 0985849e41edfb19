-- Stand-in for the stored procedure GetPatientBiLevelTrialStatuses (SQLite SQL; conventions in ../../README.md).
SELECT t.Candidate AS "@Candidate", t.ExpirationDate AS "@EXpirationDate", t.Active AS "@ActiveBiLevelTrial"
FROM PatientBiLevelTrial t WHERE t.PatientID = @PatientID;
