-- Stand-in for the stored procedure SR.GetUserPatientIdsUsingGuids (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID AS PatientGUID, p.PatientID FROM vSRPatient p JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND (u.OfficeID IS NULL OR u.OfficeID = p.OfficeID)
WHERE p.CompanyID = @CompanyID AND p.PersonGUID IN (SELECT ID FROM "@PatientGUIDs")
ORDER BY p.PatientID;
