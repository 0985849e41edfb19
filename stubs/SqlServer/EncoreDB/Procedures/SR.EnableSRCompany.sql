-- Stand-in for the stored procedure SR.EnableSRCompany (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO SRCompany (CompanyID) VALUES (@CompanyID);
UPDATE SRCompany SET SystemSREnabled = @SystemSREnabled, SREnabled = @SREnabled, OutreachesEnabled = @OutreachesEnabled WHERE CompanyID = @CompanyID;
