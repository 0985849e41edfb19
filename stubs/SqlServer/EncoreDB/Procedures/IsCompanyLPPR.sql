-- Stand-in for the stored procedure IsCompanyLPPR (SQLite SQL; conventions in ../../README.md).
SELECT IFNULL((SELECT fs.IsLPPR FROM CompanyFeatureSet cfs JOIN FeatureSet fs ON fs.FeatureSetID = cfs.FeatureSetID WHERE cfs.CompanyID = @CompanyID), 0) AS "@IsLPPR";
