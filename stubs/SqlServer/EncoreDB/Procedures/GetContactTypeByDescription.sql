-- Stand-in for the stored procedure GetContactTypeByDescription (SQLite SQL; conventions in ../../README.md).
SELECT PatientContactTypeID AS "@ContactTypeID", ContactTypeGUID AS "@ContactTypeGUID" FROM PatientContactType
WHERE CompanyID = @CompanyID AND Description = @ContactTypeDescription AND Deleted = 0 ORDER BY PatientContactTypeID LIMIT 1;
