-- Stand-in for the stored procedure DisableCompanyFeature (SQLite SQL; conventions in ../../README.md).
DELETE FROM CompanyFeature WHERE CompanyID = @CompanyID AND FeatureID IN (SELECT FeatureID FROM Feature WHERE FeatureTag = @FeatureTag);
