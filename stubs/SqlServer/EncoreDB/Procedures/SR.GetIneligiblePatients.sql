-- Stand-in for the stored procedure SR.GetIneligiblePatients (SQLite SQL; conventions in ../../README.md).
-- Patients supply replacement leaves out: their office or insurance provider is disabled, or they have no insurance
-- while the company does not remind such patients. LastInteraction is the latest order or outreach outcome.
SELECT p.PatientUUID, p.PatientFirstName, p.PatientMiddleName, p.PatientLastName, p.SetupDate, p.PrimaryInsuranceProviderName,
    p.PrimaryInsurancePlanName, CASE WHEN p.InsuranceProviderID IS NULL THEN 0 ELSE IFNULL(si.SREnabled, 1) END AS "InsuranceEnabled::bit",
    p.OfficeName, IFNULL(so.SREnabled, 1) AS "OfficeEnabled::bit",
    NULLIF(MAX(IFNULL((SELECT MAX(o.OrderDate) FROM SROrder o WHERE o.PatientID = p.PatientID), ''),
        IFNULL((SELECT MAX(po.OutcomeDate) FROM SRPatientOutreach po WHERE po.PatientID = p.PatientID), '')), '') AS "LastInteraction::datetime",
    p.Active
FROM vSRPatient p
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
LEFT JOIN SRInsuranceProvider si ON si.InsuranceProviderID = p.InsuranceProviderID
LEFT JOIN SROffice so ON so.OfficeID = p.OfficeID
WHERE p.CompanyID = @CompanyID AND CASE @SearchType WHEN 'SearchAll' THEN 1 WHEN 'Archived' THEN p.Active = 0 ELSE p.Active = 1 END
    AND (IFNULL(so.SREnabled, 1) = 0 OR IFNULL(si.SREnabled, 1) = 0
        OR (p.InsuranceProviderID IS NULL AND IFNULL((SELECT c.RemindPatientsWithoutInsurance FROM SRCompany c WHERE c.CompanyID = @CompanyID), 1) = 0))
ORDER BY p.PatientLastName, p.PatientFirstName;
