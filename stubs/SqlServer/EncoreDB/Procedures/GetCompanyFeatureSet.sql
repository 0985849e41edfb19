-- Stand-in for the stored procedure GetCompanyFeatureSet (SQLite SQL; conventions in ../../README.md).
SELECT fs.FeatureSetID AS "@FeatureSetID", fs.FeatureSetName AS "@FeatureSetName", fs.IsLPPR AS "@IsLPPR"
FROM (SELECT 1) LEFT JOIN CompanyFeatureSet cfs ON cfs.CompanyID = @CompanyID LEFT JOIN FeatureSet fs ON fs.FeatureSetID = cfs.FeatureSetID;
