-- Stand-in for the stored procedure InsertPhysician (SQLite SQL; conventions in ../../README.md).
-- @Registered = 0: an unregistered physician of the company @CompanyID (no user account, no own company), after the registered path.
SELECT EXISTS (SELECT 1 FROM Users WHERE UserName = @Username) OR COALESCE(@Registered, 1) = 0 AS "@PhysicianExists";
INSERT INTO Company (CompanyGUID, CompanyName, CompanyTypeID, CreatedBy, DateCreated)
SELECT NEWID(), COALESCE(NULLIF(@GroupPractice, ''), @LastName), 3, @Username, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @PhysicianExists = 0;
SELECT CASE WHEN @PhysicianExists = 0 THEN last_insert_rowid() ELSE @CompanyID END AS "@CompanyID";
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
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, WorkPhone, Fax, Email, URL)
SELECT @CompanyID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @WorkPhone, @Fax, @Email, @URL WHERE @Registered = 0;
INSERT INTO Person (PersonGUID, CompanyID, ContactInformationID, FirstName, LastName, Title, DateCreated, DateUpdated, Registered)
SELECT COALESCE(@PersonGUID, NEWID()), @CompanyID, last_insert_rowid(), @FirstName, @LastName, @Title, COALESCE(@DateCreated, strftime('%Y-%m-%d %H:%M:%f','now','localtime')),
    COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f','now','localtime')), 0 WHERE @Registered = 0;
SELECT PersonID AS "@PhysicianID", PersonGUID AS "@PhysicianGUIDout" FROM Person WHERE PersonID = last_insert_rowid() AND @Registered = 0;
INSERT INTO Physician (PhysicianID, CompanyID, SpecialtyID, UPIN, HospitalAffiliation, GroupPractice, ExternalID)
SELECT @PhysicianID, @CompanyID, COALESCE(@SpecialtyID, 0), @UPIN, @HospitalAffiliation, @GroupPractice, @ExternalId WHERE @Registered = 0;
INSERT INTO PersonRole (PersonID, RoleID) SELECT @PhysicianID, 3 WHERE @Registered = 0;
