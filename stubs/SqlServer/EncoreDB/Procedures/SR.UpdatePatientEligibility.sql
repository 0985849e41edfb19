-- Stand-in for the stored procedure SR.UpdatePatientEligibility (SQLite SQL; conventions in ../../README.md).
-- A value sent replaces the stored one; NULL keeps it. A new last resupply date without a next eligible date makes the
-- patient eligible again one resupply cycle (the insurance provider's, else the company's) later. A next eligible date
-- is also the next contact date.
INSERT OR IGNORE INTO SRPatient (PatientID, CompanyID) SELECT PatientID, CompanyID FROM "@PatientEligibilityInfo";
UPDATE SRPatient SET
    LastResupplyDate = COALESCE(t.LastResupplyDate, SRPatient.LastResupplyDate),
    NextEligibleDate = COALESCE(t.NextEligibleDate,
        strftime('%Y-%m-%d %H:%M:%f', t.LastResupplyDate, '+' || IFNULL((SELECT s.ResupplyCycle FROM Patient pa JOIN SRInsuranceProvider s ON s.InsuranceProviderID = pa.PrimaryInsuranceProviderID WHERE pa.PatientID = t.PatientID),
        IFNULL((SELECT c.ResupplyCycle FROM SRCompany c WHERE c.CompanyID = t.CompanyID), 90)) || ' days'), SRPatient.NextEligibleDate),
    UpcomingContactDate = COALESCE(t.NextEligibleDate, SRPatient.UpcomingContactDate),
    EligibilityDate = COALESCE(t.EligibilityDate, SRPatient.EligibilityDate),
    DoNotCall = COALESCE(t.DoNotCall, SRPatient.DoNotCall)
FROM "@PatientEligibilityInfo" t
WHERE t.PatientID = SRPatient.PatientID AND t.CompanyID = SRPatient.CompanyID;
