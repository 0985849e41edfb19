-- Stand-in for the stored procedure InsertUserFromProfile (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Users WHERE UserName = @NewUsername) AS "@userExists",
    COALESCE(NULLIF(@companyID, 0), (SELECT CompanyID FROM Office WHERE OfficeID = @OfficeID)) AS "@NewCompanyID";
INSERT INTO ContactInformation (CompanyID, Email) SELECT @NewCompanyID, @Email WHERE @userExists = 0;
SELECT last_insert_rowid() AS "@ContactInformationID";
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName, Title, DateCreated, DateUpdated, Deleted)
SELECT NEWID(), @NewCompanyID, @OfficeID, @ContactInformationID, @FirstName, @LastName, @Title, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), strftime('%Y-%m-%d %H:%M:%f','now','localtime'), COALESCE(@Deleted, 0) WHERE @userExists = 0;
SELECT CASE WHEN @userExists = 0 THEN last_insert_rowid() ELSE 0 END AS "@PersonID";
INSERT INTO Users (UserID, CompanyID, UserName, Password, Locked, Deleted, PatientAccessFilter, ExternalID, LastPasswordChange)
SELECT @PersonID, @NewCompanyID, @NewUsername, @password, COALESCE(@Locked, 0), COALESCE(@Deleted, 0), COALESCE(@PatientAccessFilter, 0), @ExternalID, strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE @userExists = 0;
INSERT INTO PasswordHistory (UserID, Password, DateChanged) SELECT @PersonID, @password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @userExists = 0 AND @password IS NOT NULL;
