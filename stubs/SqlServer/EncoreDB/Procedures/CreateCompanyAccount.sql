-- Stand-in for the stored procedure CreateCompanyAccount (SQLite SQL; conventions in ../../README.md).
SELECT NOT EXISTS (SELECT 1 FROM Company WHERE SoldToCompanyID = @SoldToCompanyID AND ShipToCompanyID = @ShipToCompanyID)
    AND NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @Username) AS "@Success";
INSERT INTO Company (CompanyGUID, CompanyName, CompanyTypeID, SoldToCompanyID, ShipToCompanyID, CsrID, SAPCode, CountryID, CreatedBy, DateCreated)
SELECT NEWID(), @CompanyName, 1, @SoldToCompanyID, @ShipToCompanyID, @CsrID, @SAPCode, (SELECT NumericCode FROM Country WHERE RTRIM(SAPCode) = RTRIM(@SAPCode)), @CreatorUsername, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
SELECT CASE WHEN @Success = 1 THEN last_insert_rowid() ELSE 0 END AS "@CompanyID";
INSERT INTO ContactInformation (CompanyID) SELECT @CompanyID WHERE @Success = 1;
INSERT INTO Office (CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime)
SELECT @CompanyID, last_insert_rowid(), 3, NEWID(), @CompanyName, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
SELECT CASE WHEN @Success = 1 THEN last_insert_rowid() ELSE 0 END AS "@OfficeID";
INSERT INTO ContactInformation (CompanyID) SELECT @CompanyID WHERE @Success = 1;
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, DateCreated, DateUpdated)
SELECT NEWID(), @CompanyID, @OfficeID, last_insert_rowid(), strftime('%Y-%m-%d %H:%M:%f','now','localtime'), strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
SELECT last_insert_rowid() AS "@AdminID";
INSERT INTO Users (UserID, CompanyID, UserName, Password, LastPasswordChange) SELECT @AdminID, @CompanyID, @Username, @Password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
INSERT INTO PersonRole (PersonID, RoleID) SELECT @AdminID, 6 WHERE @Success = 1;
