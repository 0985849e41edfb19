-- Stand-in for the stored procedure InsertOffice (SQLite SQL; conventions in ../../README.md).
-- A caller that sends no company adds the office to the user's company.
SELECT COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username)) AS "@CompanyID";
CREATE TEMP TABLE IF NOT EXISTS "@Values" ([Key] NVARCHAR(100), Value NVARCHAR(4000));
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, HomePhone, WorkPhone, AlternatePhone, Fax, Email, URL)
VALUES (@CompanyID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @HomePhone, @WorkPhone, @AlternatePhone, @Fax, @Email, @URL);
INSERT INTO Office (CompanyID, ContactInformationID, OfficeTypeID, TimeZoneID, OfficeGUID, OfficeName, ContactName, Logo, LastUpdateTime, Registered,
    DSTObserved, ExternalID, BillTo)
VALUES (@CompanyID, last_insert_rowid(), @OfficeTypeID, COALESCE(@TimeZoneID, 0), NEWID(), @OfficeName, @ContactName, @Logo,
    COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f','now','localtime')), COALESCE(@Registered, 0), COALESCE(@DSTObserved, 0), @ExternalID, @BillTo);
SELECT OfficeID AS "@OfficeID", OfficeGUID AS "@OfficeGUID" FROM Office WHERE OfficeID = last_insert_rowid();
INSERT INTO CompanySleepLabs (CompanyID, SleepLabID, ExternalID) SELECT @CompanyID, @OfficeID, @ExternalID WHERE @OfficeTypeID = 2;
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
