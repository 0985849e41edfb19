-- Stand-in for the stored procedure GetPatientsByCompany (SQLite SQL; conventions in ../../README.md).
SELECT v.PatientID, v.LastName, v.FirstName FROM vPatientRow v WHERE v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND v.Active = 1 AND (1 = 1)
ORDER BY v.LastName, v.FirstName, v.PatientID;
