-- Stand-in for the stored procedure InsertImportEntityMapping (SQLite SQL; conventions in ../../README.md).
INSERT INTO ImportEntityMapping (CompanyID, EntityID, MappedEntityTypeID, EncoreAnywhereGUID, CreatedBy)
VALUES (@CompanyId, @EntityID, @MappedEntityTypeID, @EncoreAnywhereGUID, @UserName);
SELECT last_insert_rowid() AS "@ImportEntityMappingID";
