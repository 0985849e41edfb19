-- Stand-in for the stored procedure GetClinicianEntityList (SQLite SQL; conventions in ../../README.md).
WITH RECURSIVE g(rest, guid) AS (SELECT @XMLData, NULL UNION ALL
    SELECT substr(rest, instr(rest, '</Office>') + 9), substr(rest, instr(rest, '<Office>') + 8, instr(rest, '</Office>') - instr(rest, '<Office>') - 8)
    FROM g WHERE instr(rest, '<Office>') > 0)
SELECT p.PersonGUID, p.FirstName, p.LastName, p.MiddleName, p.Title, o.OfficeGUID AS OfficeGuid, u.Deleted, u.ExternalID
FROM Users u JOIN Person p ON p.PersonID = u.UserID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE u.CompanyID = @CompanyId AND EXISTS (SELECT 1 FROM PersonRole r WHERE r.PersonID = p.PersonID AND r.RoleID = 1)
    AND LOWER(o.OfficeGUID) IN (SELECT LOWER(TRIM(guid)) FROM g WHERE guid IS NOT NULL)
ORDER BY p.LastName, p.FirstName;
