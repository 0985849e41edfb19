-- Stand-in for the stored procedure SetCompanyFeatureSet (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO CompanyFeatureSet (CompanyID, FeatureSetID) VALUES (@CompanyID, @FeatureSetID);
