-- Stand-in for the stored procedure GetContactType (SQLite SQL; conventions in ../../README.md).
-- The company is the one given, else the user's.
SELECT PatientContactTypeID, Description, ExternalID AS ExternalId, ContactTypeGUID FROM PatientContactType
WHERE PatientContactTypeID = @ContactID AND CompanyID = COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username));
