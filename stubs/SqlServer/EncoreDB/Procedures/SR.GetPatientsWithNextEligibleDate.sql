-- Stand-in for the stored procedure SR.GetPatientsWithNextEligibleDate (SQLite SQL; conventions in ../../README.md).
-- Patients whose next eligible date lies ahead, within @Months months (12 when not sent).
SELECT p.BirthDate, p.HomePhone, p.AlternatePhone, p.PersonGUID, p.PatientID, p.PatientFirstName, p.PatientLastName, p.PatientMiddleName,
    p.PatientUUID, p.OfficeName, p.PrimaryInsuranceProviderName, p.PrimaryInsurancePlanName, p.SetupDate, p.DoNotCall, p.Mask, p.MaskDate,
    p.InsuranceProviderID, p.NextEligibleDate,
    (SELECT po.OutreachContactStatusID FROM SRPatientOutreach po WHERE po.PatientID = p.PatientID ORDER BY po.PatientOutreachID DESC LIMIT 1) AS "OutreachContactStatusID::int"
FROM vSRPatient p
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
WHERE p.CompanyID = @CompanyID AND CASE @SearchType WHEN 'SearchAll' THEN 1 WHEN 'Archived' THEN p.Active = 0 ELSE p.Active = 1 END AND p.DoNotCall = 0
    AND p.NextEligibleDate > strftime('%Y-%m-%d %H:%M:%f', 'now')
    AND p.NextEligibleDate <= strftime('%Y-%m-%d %H:%M:%f', 'now', '+' || IFNULL(@Months, 12) || ' months')
ORDER BY p.NextEligibleDate;
