-- Stand-in for the stored procedure SetPatientBiLevelTrialActiveStatus (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientBiLevelTrial (PatientID) SELECT PatientID FROM Patient WHERE PatientID = @PatientID AND CompanyID = @CompanyID;
UPDATE PatientBiLevelTrial SET Active = @ActiveBiLevelTrial,
    ExpirationDate = CASE WHEN @ActiveBiLevelTrial THEN COALESCE(ExpirationDate, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '+30 days')) ELSE ExpirationDate END
WHERE PatientID = @PatientID AND PatientID IN (SELECT PatientID FROM Patient WHERE CompanyID = @CompanyID);
