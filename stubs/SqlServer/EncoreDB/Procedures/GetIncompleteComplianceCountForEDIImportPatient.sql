-- Stand-in for the stored procedure GetIncompleteComplianceCountForEDIImportPatient (SQLite SQL; conventions in ../../README.md).
-- Imported compliance interactions of the patient (through their entity mapping) not yet complete.
SELECT COUNT(*) AS "@InCompleteComplianceCount" FROM ImportComplianceInteractionStatus s
JOIN ImportEntityMapping m ON m.CompanyID = s.CompanyID AND m.EntityID = s.EntityID
JOIN Interaction i ON i.InteractionGUID = m.EncoreAnywhereGUID
JOIN Person p ON p.PersonID = i.PatientID
WHERE s.CompanyID = @CompanyID AND p.PersonGUID = @PatientGUID AND s.ComplianceComplete = 0;
