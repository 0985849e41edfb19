-- Stand-in for the stored procedure GetClinicianByGuid (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonID AS ClinicianID, p.FirstName, p.LastName, p.Registered
FROM Person p JOIN PersonRole r ON r.PersonID = p.PersonID AND r.RoleID = 1
WHERE p.PersonGUID = @ClinicianGuid AND p.CompanyID = @CompanyId AND p.Deleted = 0;
