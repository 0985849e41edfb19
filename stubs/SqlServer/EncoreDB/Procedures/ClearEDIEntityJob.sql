-- Stand-in for the stored procedure ClearEDIEntityJob (SQLite SQL; conventions in ../../README.md).
-- Drops the queued compliance data and marks it manually cleared (code 9).
DELETE FROM EDIComplianceImportJob WHERE EDIEntityJobID = @EDIEntityJobID AND CompanyID = @CompanyID;
UPDATE EDIEntityJob SET EDIEntityJobStatusID = 9, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE EDIEntityJobID = @EDIEntityJobID AND CompanyID = @CompanyID;
