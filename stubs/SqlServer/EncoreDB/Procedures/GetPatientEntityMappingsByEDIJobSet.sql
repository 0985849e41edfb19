-- Stand-in for the stored procedure GetPatientEntityMappingsByEDIJobSet (SQLite SQL; conventions in ../../README.md).
SELECT j.EntityIdentifier, m.EncoreAnywhereGUID FROM EDIEntityJob j
JOIN ImportEntityMapping m ON m.CompanyID = j.CompanyID AND m.MappedEntityTypeID = j.EDIEntityTypeID AND m.EntityID = j.EntityIdentifier
WHERE j.EDIJobSetID = @EDIJobSetID ORDER BY j.EDIEntityJobID;
