-- Stand-in for the stored procedure GetClinicians (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonID AS ClinicianID, p.FirstName, p.LastName
FROM Person p JOIN PersonRole pr ON pr.PersonID = p.PersonID AND pr.RoleID = 1
WHERE p.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND p.Deleted = 0
ORDER BY p.LastName, p.FirstName;
