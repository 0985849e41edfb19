-- Stand-in for the stored procedure SR.GetPatientsAwaitingInfoEntry (SQLite SQL; conventions in ../../README.md).
-- Patients on the info-entry work list, oldest entry first, at most @ResultSetSize of them.
SELECT p.BirthDate, p.HomePhone, p.AlternatePhone, p.PersonGUID, p.PatientID, p.PatientFirstName, p.PatientLastName, p.PatientMiddleName,
    p.PatientUUID, p.OfficeName, p.PrimaryInsuranceProviderName, p.PrimaryInsurancePlanName, p.SetupDate, p.DoNotCall, p.Mask, p.MaskDate,
    p.InsuranceProviderID, p.EligibilityDate, p.NextEligibleDate
FROM SRPatientInfoEntry ie
JOIN vSRPatient p ON p.PatientID = ie.PatientID
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
WHERE p.CompanyID = @CompanyID AND CASE @SearchType WHEN 'SearchAll' THEN 1 WHEN 'Archived' THEN p.Active = 0 ELSE p.Active = 1 END
ORDER BY ie.DateCreated, p.PatientID
LIMIT IFNULL(@ResultSetSize, -1);
