-- Stand-in for the stored procedure GetCompanyFeatures (SQLite SQL; conventions in ../../README.md).
SELECT f.FeatureID, f.FeatureTag FROM CompanyFeature cf JOIN Feature f ON f.FeatureID = cf.FeatureID WHERE cf.CompanyID = @CompanyID ORDER BY f.FeatureTag;
