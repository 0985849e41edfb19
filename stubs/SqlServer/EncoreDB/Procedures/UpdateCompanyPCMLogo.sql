-- Stand-in for the stored procedure UpdateCompanyPCMLogo (SQLite SQL; conventions in ../../README.md).
UPDATE Company SET CompanyPCMLogo = @CompanyPCMLogo WHERE CompanyID = @CompanyID;
