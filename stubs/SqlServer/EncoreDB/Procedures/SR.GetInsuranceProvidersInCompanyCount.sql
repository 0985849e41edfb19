-- Stand-in for the stored procedure SR.GetInsuranceProvidersInCompanyCount (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "Count::int" FROM InsuranceProvider WHERE CompanyID = @CompanyID AND Deleted = 0
    AND InsuranceProviderGUID IN (SELECT ID FROM "@InsuProviderIDs");
