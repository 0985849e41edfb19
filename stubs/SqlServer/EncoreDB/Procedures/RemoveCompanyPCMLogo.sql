-- Stand-in for the stored procedure RemoveCompanyPCMLogo (SQLite SQL; conventions in ../../README.md).
UPDATE Company SET CompanyPCMLogo = NULL WHERE CompanyID = @CompanyID;
