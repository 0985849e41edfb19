-- Stand-in for the stored procedure GetCompanyIDByPatient (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Patient WHERE PatientID = @PatientID) AS "@CompanyID";
