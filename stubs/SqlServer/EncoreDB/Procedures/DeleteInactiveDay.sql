-- Stand-in for the stored procedure DeleteInactiveDay (SQLite SQL; conventions in ../../README.md).
DELETE FROM PatientComplianceInactiveDays WHERE PatientID = @PatientID AND date(InactiveDayDate) = date(@InactiveDate);
