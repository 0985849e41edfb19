-- Stand-in for the stored procedure UpdateContactType (SQLite SQL; conventions in ../../README.md).
UPDATE PatientContactType SET Description = @ContactDescription, ExternalID = @ExternalID
WHERE PatientContactTypeID = @ContactID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
