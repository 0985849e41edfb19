-- Stand-in for the stored procedure SR.DeletePendingOutreachesUsingInsuranceGUID (SQLite SQL; conventions in ../../README.md).
-- A pending outreach is an active one that has no outcome yet.
DELETE FROM SRPatientOutreach WHERE CompanyID = @CompanyID AND IsActive = 1 AND OutreachOutcomeID = 0 AND PatientID IN (
    SELECT p.PatientID FROM vSRPatient p WHERE p.CompanyID = @CompanyID AND (p.InsuranceProviderID IN (SELECT ip.InsuranceProviderID FROM InsuranceProvider ip WHERE ip.InsuranceProviderGUID IN (SELECT ID FROM "@InsuranceGUIDs"))
        OR (IFNULL(@DeleteOutreachesWithoutInsurance, 0) = 1 AND p.InsuranceProviderID IS NULL)));
