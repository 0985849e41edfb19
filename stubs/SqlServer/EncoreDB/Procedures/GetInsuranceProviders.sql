-- Stand-in for the stored procedure GetInsuranceProviders (SQLite SQL; conventions in ../../README.md).
SELECT ip.InsuranceProviderID, ip.Name, ip.PlanName
FROM InsuranceProvider ip
WHERE ip.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND ip.Deleted = 0
ORDER BY ip.Name, ip.PlanName;
