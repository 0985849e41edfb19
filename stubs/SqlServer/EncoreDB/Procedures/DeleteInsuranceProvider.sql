-- Stand-in for the stored procedure DeleteInsuranceProvider (SQLite SQL; conventions in ../../README.md).
UPDATE InsuranceProvider SET Deleted = 1, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE InsuranceProviderID = @ProviderID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
