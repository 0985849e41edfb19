-- Stand-in for the stored procedure GetPhysicianEntityList (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID, p.FirstName, p.LastName, p.MiddleName, p.Title, ph.ExternalID
FROM Physician ph JOIN Person p ON p.PersonID = ph.PhysicianID
WHERE (ph.CompanyID = @CompanyId OR ph.PhysicianID IN (SELECT PhysicianID FROM RegisteredPhysicianMapping WHERE CompanyID = @CompanyId)) AND p.Deleted = 0
ORDER BY p.LastName, p.FirstName;
