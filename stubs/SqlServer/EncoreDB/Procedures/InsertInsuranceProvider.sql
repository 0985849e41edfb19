-- Stand-in for the stored procedure InsertInsuranceProvider (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Users WHERE UserName = @Username) AS "@CompanyID";
INSERT INTO ContactInformation (CompanyID, Address1, Address2, City, State, PostalCode, Country, WorkPhone, Fax, Email, URL)
VALUES (@CompanyID, @Address1, @Address2, @City, @State, @PostalCode, @Country, @WorkPhone, @Fax, @Email, @URL);
INSERT INTO InsuranceProvider (InsuranceProviderGUID, CompanyID, Name, PlanName, MaskReplacementMonths, MaskReplacementRate, ExternalID,
    ContactInformationID, ContactName, LastUpdateTime, SortOrder)
VALUES (COALESCE(@InsuranceProviderGUID, NEWID()), @CompanyID, @Name, @PlanName, @MaskReplacementMonths, @MaskReplacementRate, @ExternalId,
    last_insert_rowid(), @ContactName, COALESCE(@LastUpdateTime, strftime('%Y-%m-%d %H:%M:%f','now','localtime')), @SortOrder);
SELECT InsuranceProviderID AS "@ProviderID", InsuranceProviderGUID AS "@InsuranceProviderGUIDout" FROM InsuranceProvider WHERE InsuranceProviderID = last_insert_rowid();
