-- Stand-in for the stored procedure SetCompanyGridViewDefault (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO CompanyGridViewDefault (CompanyID, GridID, ViewID) VALUES (@companyID, @gridID, @viewID);
