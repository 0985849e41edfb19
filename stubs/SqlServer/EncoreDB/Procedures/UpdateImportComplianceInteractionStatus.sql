-- Stand-in for the stored procedure UpdateImportComplianceInteractionStatus (SQLite SQL; conventions in ../../README.md).
UPDATE ImportComplianceInteractionStatus SET ComplianceComplete = @ComplianceComplete WHERE CompanyID = @CompanyID AND EntityID = @EntityID;
