-- Stand-in for the stored procedure SR.GetOutreachEngineAccounts (SQLite SQL; conventions in ../../README.md).
SELECT OutreachEngineAccountID, AccountIdentifier, AccountName FROM SROutreachEngineAccount ORDER BY OutreachEngineAccountID;
