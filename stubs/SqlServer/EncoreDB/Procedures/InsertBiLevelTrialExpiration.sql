-- Stand-in for the stored procedure InsertBiLevelTrialExpiration (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientBiLevelTrial (PatientID) VALUES (@PatientID);
UPDATE PatientBiLevelTrial SET ExpirationDate = @ExpirationDate, Active = 1 WHERE PatientID = @PatientID;
