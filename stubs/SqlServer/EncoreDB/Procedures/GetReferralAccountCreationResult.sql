-- Stand-in for the stored procedure GetReferralAccountCreationResult (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT ReferralAccountCreationResult FROM ReferralAccountCreationResult WHERE CreationID = @CreationID AND PassPhrase = @PassPhrase) AS "@ReferralAccountCreationResult";
