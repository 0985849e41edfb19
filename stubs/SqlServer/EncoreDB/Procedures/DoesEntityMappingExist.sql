-- Stand-in for the stored procedure DoesEntityMappingExist (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM ImportEntityMapping WHERE CompanyID = @CompanyId AND MappedEntityTypeID = @MappedEntityTypeID
    AND EntityID = @EntityId) AS "@Exists";
