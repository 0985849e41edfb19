-- Stand-in for the stored procedure InsertClinician (SQLite SQL; conventions in ../../README.md).
-- An unregistered clinician of the user's company; an empty GUID gets a new one.
SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username) AS "@CompanyID";
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, WorkPhone, Fax, Email, URL)
VALUES (@CompanyID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @WorkPhone, @Fax, @Email, @URL);
INSERT INTO Person (PersonGUID, CompanyID, ContactInformationID, FirstName, LastName, Title, DateCreated, DateUpdated, Registered)
VALUES (CASE WHEN @PersonGUID IS NULL OR @PersonGUID = '00000000-0000-0000-0000-000000000000' THEN NEWID() ELSE @PersonGUID END, @CompanyID, last_insert_rowid(),
    @FirstName, @LastName, @Title, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f','now','localtime')), 0);
SELECT last_insert_rowid() AS "@ClinicianID";
INSERT INTO PersonRole (PersonID, RoleID) VALUES (@ClinicianID, 1);
