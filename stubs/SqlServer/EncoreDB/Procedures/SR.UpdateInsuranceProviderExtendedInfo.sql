-- Stand-in for the stored procedure SR.UpdateInsuranceProviderExtendedInfo (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO SRInsuranceProvider (InsuranceProviderID)
SELECT ip.InsuranceProviderID FROM "@InsuranceProviders" t JOIN InsuranceProvider ip ON ip.InsuranceProviderGUID = t.InsuranceProviderGUID AND ip.CompanyID = t.CompanyID;
UPDATE SRInsuranceProvider SET
    SREnabled = t.SREnabled, ResupplyCycle = t.ResupplyCycle, IsMedicareProvider = t.IsMedicareProvider, AskUnopenedSupplies = t.AskUnopenedSupplies,
    AskGenericSupplyQuestion = t.AskGenericSupplyQuestion, AskSpecificSupplyQuestion = t.AskSpecificSupplyQuestion,
    AskMaskHeadgearQuestion = t.AskMaskHeadgearQuestion, AskCushionPillowQuestion = t.AskCushionPillowQuestion,
    AskTubingQuestion = t.AskTubingQuestion, AskFilterQuestion = t.AskFilterQuestion
FROM "@InsuranceProviders" t JOIN InsuranceProvider ip ON ip.InsuranceProviderGUID = t.InsuranceProviderGUID AND ip.CompanyID = t.CompanyID
WHERE ip.InsuranceProviderID = SRInsuranceProvider.InsuranceProviderID;
