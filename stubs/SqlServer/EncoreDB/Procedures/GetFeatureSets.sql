-- Stand-in for the stored procedure GetFeatureSets (SQLite SQL; conventions in ../../README.md).
SELECT FeatureSetID, FeatureSetName, IsLPPR FROM FeatureSet ORDER BY FeatureSetID;
