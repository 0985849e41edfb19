-- Stand-in for the stored procedure MakePatientsBiLevelTrialActive (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientBiLevelTrial (PatientID) SELECT PatientID FROM Patient WHERE PatientID = @PatientID AND CompanyID = @CompanyID;
UPDATE PatientBiLevelTrial SET Active = 1, ExpirationDate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+30 days')
WHERE PatientID = @PatientID AND Candidate = 1 AND PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID);
