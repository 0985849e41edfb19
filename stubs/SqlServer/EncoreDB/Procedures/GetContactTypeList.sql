-- Stand-in for the stored procedure GetContactTypeList (SQLite SQL; conventions in ../../README.md).
SELECT PatientContactTypeID, Description FROM PatientContactType
WHERE CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND Deleted = 0
ORDER BY Description;
