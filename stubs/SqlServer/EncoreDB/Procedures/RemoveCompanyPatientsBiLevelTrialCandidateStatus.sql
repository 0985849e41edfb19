-- Stand-in for the stored procedure RemoveCompanyPatientsBiLevelTrialCandidateStatus (SQLite SQL; conventions in ../../README.md).
UPDATE PatientBiLevelTrial SET Candidate = 0 WHERE PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID);
