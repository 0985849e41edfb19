-- Stand-in for the stored procedure GetServiceAgreementAccepted (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Agreement WHERE Username = @Username AND AgreementTypeID = 1) AS "@haveAgreement";
