-- Stand-in for the stored procedure GetBiLevelTrialExpiration (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT ExpirationDate FROM PatientBiLevelTrial WHERE PatientID = @PatientID) AS "@ExpirationDate";
