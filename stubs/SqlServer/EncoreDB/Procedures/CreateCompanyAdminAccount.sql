-- Stand-in for the stored procedure CreateCompanyAdminAccount (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Company WHERE SoldToCompanyID = @SoldToCompanyID AND ShipToCompanyID = @ShipToCompanyID) AS "@CompanyID";
SELECT @CompanyID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @Username) AS "@Success",
    (SELECT MIN(OfficeID) FROM Office WHERE CompanyID = @CompanyID) AS "@OfficeID";
UPDATE Company SET CsrID = COALESCE(@CsrID, CsrID) WHERE CompanyID = @CompanyID AND @Success = 1;
INSERT INTO ContactInformation (CompanyID) SELECT @CompanyID WHERE @Success = 1;
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, DateCreated, DateUpdated)
SELECT NEWID(), @CompanyID, @OfficeID, last_insert_rowid(), strftime('%Y-%m-%d %H:%M:%f','now','localtime'), strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
SELECT last_insert_rowid() AS "@AdminID";
INSERT INTO Users (UserID, CompanyID, UserName, Password, LastPasswordChange) SELECT @AdminID, @CompanyID, @Username, @Password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @Success = 1;
INSERT INTO PersonRole (PersonID, RoleID) SELECT @AdminID, 6 WHERE @Success = 1;
