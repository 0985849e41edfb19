-- Stand-in for the stored procedure GetInsuranceProviderEntityList (SQLite SQL; conventions in ../../README.md).
SELECT InsuranceProviderGUID, Name, PlanName, Deleted, ExternalID FROM InsuranceProvider WHERE CompanyID = @CompanyId ORDER BY Name, PlanName;
