-- Stand-in for the stored procedure InsertImportComplianceInteractionStatus (SQLite SQL; conventions in ../../README.md).
INSERT INTO ImportComplianceInteractionStatus (CompanyID, EntityID, ComplianceComplete, CreatedBy) VALUES (@CompanyID, @EntityID, 0, @UserName);
