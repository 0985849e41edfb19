-- Stand-in for the stored procedure InsertCompanySetup (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID AS "@CompanyID", ContactInformationID AS "@ContactInformationID" FROM Office WHERE OfficeID = @OfficeID;
SELECT CASE WHEN @CompanyID IS NULL THEN 'No office ' || COALESCE(@OfficeID, 'NULL') END AS "@ERROR";
UPDATE Company SET CompanyTypeID = @CompanyTypeID WHERE CompanyID = @CompanyID;
UPDATE Office SET OfficeTypeID = @OfficeTypeID, OfficeName = @OfficeName, TimeZoneID = COALESCE(@TimeZoneID, 0), LanguageCode = @LanguageCode,
    LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE OfficeID = @OfficeID;
UPDATE ContactInformation SET Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, Country = @Country, PostalCode = @PostalCode,
    WorkPhone = @WorkPhone, Fax = @Fax WHERE ContactInformationID = @ContactInformationID;
UPDATE Person SET FirstName = @FirstName, LastName = @LastName, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE PersonID = (SELECT UserID FROM Users WHERE UserName = @UserName);
UPDATE Company SET SetupComplete = 1 WHERE CompanyID = @CompanyID;
