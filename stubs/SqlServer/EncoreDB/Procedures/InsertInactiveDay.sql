-- Stand-in for the stored procedure InsertInactiveDay (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO PatientComplianceInactiveDays (PatientID, CompanyID, InactiveDayDate, CreatedBy)
SELECT @PatientID, (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID), date(@InactiveDate) || ' 00:00:00.000', @Username;
