-- Stand-in for the stored procedure GetInactiveDaysByPatient (SQLite SQL; conventions in ../../README.md).
SELECT InactiveDayDate FROM PatientComplianceInactiveDays WHERE PatientID = @PatientID ORDER BY InactiveDayDate;
