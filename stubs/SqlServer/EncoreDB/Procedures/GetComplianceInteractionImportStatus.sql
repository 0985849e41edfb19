-- Stand-in for the stored procedure GetComplianceInteractionImportStatus (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT d.ComplianceCompleted FROM Download d WHERE d.InteractionID = @InteractionID
    AND (COALESCE(@CompanyID, 0) = 0 OR d.CompanyID IS NULL OR d.CompanyID = @CompanyID)) AS "@ComplianceCompleted";
