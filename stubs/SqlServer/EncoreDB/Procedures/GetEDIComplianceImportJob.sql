-- Stand-in for the stored procedure GetEDIComplianceImportJob (SQLite SQL; conventions in ../../README.md).
SELECT j.EDIJobSetID, c.CompanyID, j.EntityIdentifier, c.ComplianceData, c.UserName, j.AllInteractionDataSuccessful,
    c.EDIComplianceImportJobTypeID, c.CompressionTypeID
FROM EDIComplianceImportJob c JOIN EDIEntityJob j ON j.EDIEntityJobID = c.EDIEntityJobID
WHERE c.EDIEntityJobID = @EDIEntityJobID;
