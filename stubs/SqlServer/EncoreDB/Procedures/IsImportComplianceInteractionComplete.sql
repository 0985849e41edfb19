-- Stand-in for the stored procedure IsImportComplianceInteractionComplete (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM ImportComplianceInteractionStatus WHERE CompanyID = @CompanyId AND EntityID = @EntityId
    AND ComplianceComplete = 1) AS "@ComplianceCompleted";
