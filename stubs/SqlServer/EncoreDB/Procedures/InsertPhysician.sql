-- Stand-in for the stored procedure InsertPhysician (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Users WHERE UserName = @Username) AS "@PhysicianExists";
INSERT INTO Company (CompanyGUID, CompanyName, CompanyTypeID, CreatedBy, DateCreated)
SELECT NEWID(), COALESCE(NULLIF(@GroupPractice, ''), @LastName), 3, @Username, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @PhysicianExists = 0;
SELECT CASE WHEN @PhysicianExists = 0 THEN last_insert_rowid() END AS "@CompanyID";
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, WorkPhone, Fax, Email, URL)
SELECT @CompanyID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @WorkPhone, @Fax, @Email, @URL WHERE @PhysicianExists = 0;
SELECT last_insert_rowid() AS "@ContactInformationID";
INSERT INTO Office (CompanyID, ContactInformationID, OfficeTypeID, TimeZoneID, OfficeGUID, OfficeName, LastUpdateTime, Registered)
SELECT @CompanyID, @ContactInformationID, 5, COALESCE(@TimeZoneID, 0), NEWID(), COALESCE(NULLIF(@GroupPractice, ''), @LastName), strftime('%Y-%m-%d %H:%M:%f','now','localtime'), COALESCE(@RegisteredOffice, 0)
WHERE @PhysicianExists = 0;
SELECT last_insert_rowid() AS "@OfficeID";
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName, Title, DateCreated, DateUpdated, Registered)
SELECT NEWID(), @CompanyID, @OfficeID, @ContactInformationID, @FirstName, @LastName, @Title, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), strftime('%Y-%m-%d %H:%M:%f','now','localtime'), 1 WHERE @PhysicianExists = 0;
SELECT CASE WHEN @PhysicianExists = 0 THEN last_insert_rowid() END AS "@UserID";
INSERT INTO Users (UserID, CompanyID, UserName, Password, LastPasswordChange) SELECT @UserID, @CompanyID, @Username, @Password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @PhysicianExists = 0;
INSERT INTO Physician (PhysicianID, CompanyID, UPIN, HospitalAffiliation, GroupPractice)
SELECT @UserID, @CompanyID, @UPIN, @HospitalAffiliation, @GroupPractice WHERE @PhysicianExists = 0;
INSERT INTO PersonRole (PersonID, RoleID) SELECT @UserID, 3 WHERE @PhysicianExists = 0;
