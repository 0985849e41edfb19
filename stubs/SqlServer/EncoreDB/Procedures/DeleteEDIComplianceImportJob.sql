-- Stand-in for the stored procedure DeleteEDIComplianceImportJob (SQLite SQL; conventions in ../../README.md).
DELETE FROM EDIComplianceImportJob WHERE EDIEntityJobID = @EDIEntityJobID;
