-- Stand-in for the stored procedure SetPatientBiLevelTrialCandidateStatus (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientBiLevelTrial (PatientID) SELECT PatientID FROM Patient WHERE PatientID = @PatientID AND CompanyID = @CompanyID;
UPDATE PatientBiLevelTrial SET Candidate = @Candidate WHERE PatientID = @PatientID AND PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID);
