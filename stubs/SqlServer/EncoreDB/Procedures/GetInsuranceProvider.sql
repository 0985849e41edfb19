-- Stand-in for the stored procedure GetInsuranceProvider (SQLite SQL; conventions in ../../README.md).
SELECT ip.InsuranceProviderID, ip.Name, ip.PlanName, ip.MaskReplacementMonths, ip.MaskReplacementRate, ip.ContactName, ip.ExternalID AS ExternalId,
    ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.WorkPhone, ci.Fax, ci.Email, ci.URL
FROM InsuranceProvider ip LEFT JOIN ContactInformation ci ON ci.ContactInformationID = ip.ContactInformationID
WHERE ip.InsuranceProviderID = @ProviderID AND ip.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND ip.Deleted = 0;
