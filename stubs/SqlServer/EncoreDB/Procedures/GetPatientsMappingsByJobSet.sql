-- Stand-in for the stored procedure GetPatientsMappingsByJobSet (SQLite SQL; conventions in ../../README.md).
SELECT m.EntityID, m.MappedEntityTypeID, m.EncoreAnywhereGUID FROM EDIEntityJob j
JOIN ImportEntityMapping m ON m.CompanyID = j.CompanyID AND m.MappedEntityTypeID = j.EDIEntityTypeID AND m.EntityID = j.EntityIdentifier
WHERE j.EDIJobSetID = @JobSetID AND m.CompanyID = @CompanyID ORDER BY j.EDIEntityJobID;
