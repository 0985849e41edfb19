-- Stand-in for the stored procedure InsertEDIComplianceImportJob (SQLite SQL; conventions in ../../README.md).
INSERT INTO EDIComplianceImportJob (EDIEntityJobID, CompanyID, ComplianceData, UserName, EDIComplianceImportJobTypeID, CompressionTypeID, CreateDate)
VALUES (@EDIEntityJobID, @CompanyID, @ComplianceData, @UserName, @EDIComplianceImportJobTypeID, @CompressionType, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'));
