-- Stand-in for the stored procedure UpdateEDIJobSetEDIEntityJobCount (SQLite SQL; conventions in ../../README.md).
UPDATE EDIJobSet SET EDIEntityJobCount = @EDIEntityJobCount, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIJobSetID = @EDIJobSetID AND CompanyID = @CompanyID;
