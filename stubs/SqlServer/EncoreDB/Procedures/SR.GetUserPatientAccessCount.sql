-- Stand-in for the stored procedure SR.GetUserPatientAccessCount (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "Count::int" FROM vSRPatient p JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
WHERE p.CompanyID = @CompanyID AND p.PatientID IN (SELECT ID FROM "@PatientIDs");
