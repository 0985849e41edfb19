-- Stand-in for the stored procedure ExpireAllUserPasswordsByCompany (SQLite SQL; conventions in ../../README.md).
UPDATE Users SET LastPasswordChange = '1900-01-01 00:00:00.000' WHERE CompanyID = @CompanyID;
