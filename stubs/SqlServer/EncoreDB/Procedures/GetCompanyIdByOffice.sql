-- Stand-in for the stored procedure GetCompanyIdByOffice (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID AS "@CompanyID" FROM Office WHERE OfficeID = @OfficeID;
