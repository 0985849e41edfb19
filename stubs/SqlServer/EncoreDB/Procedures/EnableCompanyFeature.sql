-- Stand-in for the stored procedure EnableCompanyFeature (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO CompanyFeature (CompanyID, FeatureID) SELECT @CompanyID, FeatureID FROM Feature WHERE FeatureTag = @FeatureTag;
