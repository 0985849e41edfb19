-- Stand-in for the stored procedure DeleteContactType (SQLite SQL; conventions in ../../README.md).
UPDATE PatientContactType SET Deleted = 1 WHERE PatientContactTypeID = @ContactID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
