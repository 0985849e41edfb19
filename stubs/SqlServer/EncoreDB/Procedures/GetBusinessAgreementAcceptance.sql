-- Stand-in for the stored procedure GetBusinessAgreementAcceptance (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Agreement a JOIN Users u ON u.UserName = a.Username
    WHERE a.AgreementTypeID = 2 AND u.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)) AS "@haveAgreement";
