-- Stand-in for the stored procedure InsertUserFromEntity (SQLite SQL; conventions in ../../README.md).
SELECT OfficeID AS "@OfficeID" FROM Office WHERE OfficeGUID = @OfficeGUID AND CompanyID = @CompanyID;
SELECT CASE WHEN @OfficeID IS NULL THEN 'No office ' || COALESCE(@OfficeGUID, 'NULL') || ' in company ' || COALESCE(@CompanyID, 'NULL') END AS "@ERROR",
    lower(substr(COALESCE(@FirstName, ''), 1, 1) || COALESCE(@LastName, '')) AS "@Suggested";
SELECT (WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 100000)
    SELECT @Suggested || CASE WHEN i = 0 THEN '' ELSE i END FROM n
    WHERE NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @Suggested || CASE WHEN i = 0 THEN '' ELSE i END) LIMIT 1) AS "@GeneratedUserName",
    NEWID() AS "@PersonGUID";
INSERT INTO ContactInformation (CompanyID) VALUES (@CompanyID);
INSERT INTO Person (PersonGUID, CompanyID, OfficeID, ContactInformationID, FirstName, LastName, Title, DateCreated, DateUpdated, Deleted)
VALUES (@PersonGUID, @CompanyID, @OfficeID, last_insert_rowid(), @FirstName, @LastName, @Title, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f','now','localtime')), @Deleted);
SELECT last_insert_rowid() AS "@PersonID";
INSERT INTO Users (UserID, CompanyID, UserName, Password, Deleted, ExternalID, LastPasswordChange)
VALUES (@PersonID, @CompanyID, @GeneratedUserName, @password, @Deleted, @ExternalID, strftime('%Y-%m-%d %H:%M:%f','now','localtime'));
