-- Stand-in for the stored procedure SR.DeletePatientInfoEntryUsingInsuranceGUID (SQLite SQL; conventions in ../../README.md).
DELETE FROM SRPatientInfoEntry WHERE CompanyID = @CompanyID AND PatientID IN (
    SELECT p.PatientID FROM vSRPatient p WHERE p.CompanyID = @CompanyID AND (p.InsuranceProviderID IN (SELECT ip.InsuranceProviderID FROM InsuranceProvider ip WHERE ip.InsuranceProviderGUID IN (SELECT ID FROM "@InsuranceGUIDs"))
        OR (IFNULL(@DeleteEntriesWithoutInsurance, 0) = 1 AND p.InsuranceProviderID IS NULL)));
