-- Stand-in for the stored procedure GetImportEntityMappings (SQLite SQL; conventions in ../../README.md).
SELECT EntityID, MappedEntityTypeID, EncoreAnywhereGUID FROM ImportEntityMapping
WHERE CompanyID = @CompanyId AND MappedEntityTypeID = @MappedEntityTypeID ORDER BY ImportEntityMappingID;
