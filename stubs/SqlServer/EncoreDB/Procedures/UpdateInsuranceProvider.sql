-- Stand-in for the stored procedure UpdateInsuranceProvider (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM InsuranceProvider WHERE InsuranceProviderID = @ProviderID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username))
    THEN 'No insurance provider ' || COALESCE(@ProviderID, 'NULL') END AS "@ERROR";
UPDATE ContactInformation SET Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, PostalCode = @PostalCode, Country = @Country,
    WorkPhone = @WorkPhone, Fax = @Fax, Email = @Email, URL = @URL
WHERE ContactInformationID = (SELECT ContactInformationID FROM InsuranceProvider WHERE InsuranceProviderID = @ProviderID);
UPDATE InsuranceProvider SET Name = @Name, PlanName = @PlanName, MaskReplacementMonths = @MaskReplacementMonths, MaskReplacementRate = @MaskReplacementRate,
    ContactName = @ContactName, ExternalID = @ExternalId, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE InsuranceProviderID = @ProviderID;
