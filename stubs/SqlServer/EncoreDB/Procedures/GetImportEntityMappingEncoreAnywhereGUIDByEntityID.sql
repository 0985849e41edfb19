-- Stand-in for the stored procedure GetImportEntityMappingEncoreAnywhereGUIDByEntityID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT EncoreAnywhereGUID FROM ImportEntityMapping WHERE CompanyID = @CompanyID AND MappedEntityTypeID = @MappedEntityTypeID
    AND EntityID = @EntityID) AS "@EncoreAnywhereGUID";
