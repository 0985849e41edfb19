-- Stand-in for the stored procedure UpdateSystemFieldDefinition (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO CompanySystemFields (CompanyID, SystemFieldsID, IsRequired, UpdatedBy)
VALUES (@CompanyID, @SystemFieldsID, @IsRequired, @UserName);
