-- Stand-in for the stored procedure GetCompanyInfoByUsername (SQLite SQL; conventions in ../../README.md).
SELECT c.CompanyID, c.CompanyName, c.CompanyTypeID, c.SetupComplete, c.BusinessAgreementAccepted, c.ServiceAgreementAccepted,
    c.ResupplyAgreementAccepted, c.CountryID
FROM Company c JOIN Users u ON u.CompanyID = c.CompanyID WHERE u.UserName = @Username;
