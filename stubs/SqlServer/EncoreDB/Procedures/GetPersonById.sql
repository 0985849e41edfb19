-- Stand-in for the stored procedure GetPersonById (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID AS "PersonGUID::uniqueidentifier", p.CompanyID, p.OfficeID, p.GenderID, p.MaritalStatusID, p.FirstName, p.MiddleName, p.LastName, p.Title,
    p.BirthDate, p.DateCreated, p.DateUpdated, p.Registered, p.Deleted, ci.ContactInformationID, ci.Address1, ci.Address2, ci.City, ci.State,
    ci.PostalCode, ci.Country, ci.HomePhone, ci.WorkPhone, ci.AlternatePhone, ci.Email, ci.URL
FROM Person p LEFT JOIN ContactInformation ci ON ci.ContactInformationID = p.ContactInformationID WHERE p.PersonID = @PersonID;
