-- Stand-in for the stored procedure UpdateOffice (SQLite SQL; conventions in ../../README.md).
CREATE TEMP TABLE IF NOT EXISTS "@Values" ([Key] NVARCHAR(100), Value NVARCHAR(4000));
SELECT CompanyID AS "@CompanyID", ContactInformationID AS "@ContactInformationID" FROM Office WHERE OfficeID = @OfficeID;
SELECT CASE WHEN @CompanyID IS NULL THEN 'No office ' || COALESCE(@OfficeID, 'NULL') END AS "@ERROR";
UPDATE ContactInformation SET Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, PostalCode = @PostalCode, Country = @Country,
    HomePhone = @HomePhone, WorkPhone = @WorkPhone, AlternatePhone = @AlternatePhone, Fax = @Fax, Email = @Email, URL = @URL
WHERE ContactInformationID = @ContactInformationID;
UPDATE Office SET OfficeName = @OfficeName, OfficeTypeID = @OfficeTypeID, Registered = COALESCE(@Registered, Registered), ContactName = @ContactName,
    TimeZoneID = COALESCE(@TimeZoneID, TimeZoneID), DSTObserved = COALESCE(@DSTObserved, DSTObserved), ExternalID = @ExternalID,
    BillTo = COALESCE(@BillTo, BillTo), Logo = @Logo, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE OfficeID = @OfficeID;
INSERT OR IGNORE INTO OfficeCustomFields (OfficeID, CompanyID) SELECT @OfficeID, @CompanyID WHERE EXISTS (SELECT 1 FROM "@Values");
CREATE TEMP TABLE "#Values" AS SELECT d.ValueColumn AS ValueColumn, v.Value AS Value FROM "@Values" v
    JOIN FieldDefinition d ON d.CompanyID = @CompanyID AND d.FieldNameSpaceID = 2 AND UPPER(d.[Key]) = UPPER(v.[Key]);
UPDATE OfficeCustomFields SET
    Field1 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 1) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 1) ELSE Field1 END,
    Field2 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 2) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 2) ELSE Field2 END,
    Field3 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 3) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 3) ELSE Field3 END,
    Field4 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 4) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 4) ELSE Field4 END,
    Field5 = CASE WHEN EXISTS (SELECT 1 FROM "#Values" WHERE ValueColumn = 5) THEN (SELECT Value FROM "#Values" WHERE ValueColumn = 5) ELSE Field5 END
WHERE OfficeID = @OfficeID AND CompanyID = @CompanyID;
DROP TABLE "#Values";
