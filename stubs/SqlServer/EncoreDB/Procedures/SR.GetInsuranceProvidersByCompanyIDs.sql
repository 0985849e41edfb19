-- Stand-in for the stored procedure SR.GetInsuranceProvidersByCompanyIDs (SQLite SQL; conventions in ../../README.md).
SELECT ip.InsuranceProviderGUID, ip.Name, ip.PlanName, IFNULL(s.SREnabled, 1) AS "SREnabled::bit",
    IFNULL(s.ResupplyCycle, IFNULL((SELECT c.ResupplyCycle FROM SRCompany c WHERE c.CompanyID = ip.CompanyID), 90)) AS "ResupplyCycle::int",
    IFNULL(s.IsMedicareProvider, 0) AS "IsMedicareProvider::bit", IFNULL(s.AskUnopenedSupplies, 0) AS "AskUnopenedSupplies::bit",
    IFNULL(s.AskGenericSupplyQuestion, 0) AS "AskGenericSupplyQuestion::bit", IFNULL(s.AskMaskHeadgearQuestion, 0) AS "AskMaskHeadgearQuestion::bit",
    IFNULL(s.AskCushionPillowQuestion, 0) AS "AskCushionPillowQuestion::bit", IFNULL(s.AskTubingQuestion, 0) AS "AskTubingQuestion::bit",
    IFNULL(s.AskFilterQuestion, 0) AS "AskFilterQuestion::bit", IFNULL(s.AskSpecificSupplyQuestion, 0) AS "AskSpecificSupplyQuestion::bit"
FROM InsuranceProvider ip LEFT JOIN SRInsuranceProvider s ON s.InsuranceProviderID = ip.InsuranceProviderID
WHERE ip.Deleted = 0 AND ip.CompanyID IN (SELECT ID FROM "@CompanyIDs")
ORDER BY ip.Name, ip.PlanName;
