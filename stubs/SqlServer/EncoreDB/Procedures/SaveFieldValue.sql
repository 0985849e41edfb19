-- Stand-in for the stored procedure SaveFieldValue (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID AS "@CompanyID" FROM Users WHERE UserName = @Username;
SELECT CASE WHEN @FieldNameSpace NOT IN ('PatientCustomFields', 'OfficeCustomFields') OR @FieldNameSpace IS NULL THEN 'Unknown field namespace' END AS "@ERROR";
INSERT OR IGNORE INTO PatientCustomFields (PatientID, CompanyID) SELECT @EntityID, @CompanyID WHERE @FieldNameSpace = 'PatientCustomFields';
INSERT OR IGNORE INTO OfficeCustomFields (OfficeID, CompanyID) SELECT @EntityID, @CompanyID WHERE @FieldNameSpace = 'OfficeCustomFields';
CREATE TEMP TABLE "#Values" AS SELECT d.ValueColumn AS ValueColumn, v.Value AS Value FROM "@Values" v
    JOIN FieldDefinition d ON d.CompanyID = @CompanyID AND UPPER(d.[Key]) = UPPER(v.[Key])
    AND d.FieldNamespaceID = CASE @FieldNameSpace WHEN 'PatientCustomFields' THEN 1 ELSE 2 END;
UPDATE PatientCustomFields SET
    Field1 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 1) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 1) ELSE Field1 END,
    Field2 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 2) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 2) ELSE Field2 END,
    Field3 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 3) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 3) ELSE Field3 END,
    Field4 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 4) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 4) ELSE Field4 END,
    Field5 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 5) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 5) ELSE Field5 END
WHERE @FieldNameSpace = 'PatientCustomFields' AND PatientID = @EntityID AND CompanyID = @CompanyID;
UPDATE OfficeCustomFields SET
    Field1 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 1) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 1) ELSE Field1 END,
    Field2 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 2) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 2) ELSE Field2 END,
    Field3 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 3) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 3) ELSE Field3 END,
    Field4 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 4) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 4) ELSE Field4 END,
    Field5 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 5) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 5) ELSE Field5 END
WHERE @FieldNameSpace = 'OfficeCustomFields' AND OfficeID = @EntityID AND CompanyID = @CompanyID;
DROP TABLE "#Values";
