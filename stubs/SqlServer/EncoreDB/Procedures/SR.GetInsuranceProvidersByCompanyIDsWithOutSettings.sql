-- Stand-in for the stored procedure SR.GetInsuranceProvidersByCompanyIDsWithOutSettings (SQLite SQL; conventions in ../../README.md).
SELECT ip.InsuranceProviderID, ip.InsuranceProviderGUID, ip.Name, ip.PlanName
FROM InsuranceProvider ip
WHERE ip.Deleted = 0 AND ip.CompanyID IN (SELECT ID FROM "@CompanyIDs")
ORDER BY ip.Name, ip.PlanName;
