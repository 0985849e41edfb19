-- Stand-in for the stored procedure GetAllEncoreCompanies (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID FROM Company ORDER BY CompanyID;
