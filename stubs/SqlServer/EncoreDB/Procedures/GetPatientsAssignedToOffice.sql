-- Stand-in for the stored procedure GetPatientsAssignedToOffice (SQLite SQL; conventions in ../../README.md).
SELECT v.PatientID, v.LastName, v.FirstName FROM vPatientRow v WHERE v.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND v.Active = 1 AND (v.OfficeID = @OfficeID)
ORDER BY v.LastName, v.FirstName, v.PatientID;
