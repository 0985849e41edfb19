-- Stand-in for the stored procedure GetOrderedPatientGroupsByUser (SQLite SQL; conventions in ../../README.md).
SELECT g.GroupID, g.GroupName FROM UserPatientGroup ug JOIN PatientGroup g ON g.GroupID = ug.GroupID
WHERE ug.UserID = @UserID AND g.CompanyID = @CompanyID ORDER BY ug.SortOrder;
