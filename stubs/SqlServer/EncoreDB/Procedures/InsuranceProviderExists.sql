-- Stand-in for the stored procedure InsuranceProviderExists (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "@InsuranceProviderExists" FROM InsuranceProvider WHERE InsuranceProviderGUID = @InsuranceProviderGuid;
