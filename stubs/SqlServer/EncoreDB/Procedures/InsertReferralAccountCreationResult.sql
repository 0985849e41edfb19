-- Stand-in for the stored procedure InsertReferralAccountCreationResult (SQLite SQL; conventions in ../../README.md).
INSERT INTO ReferralAccountCreationResult (PassPhrase, InitialUsername, ReferralAccountCreationResult) VALUES (@PassPhrase, @InitialUsername, @ReferralAccountCreationResult);
