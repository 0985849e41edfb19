-- Stand-in for the stored procedure GetPatientEntityList (SQLite SQL; conventions in ../../README.md).
WITH RECURSIVE g(rest, guid) AS (SELECT @XMLData, NULL UNION ALL
    SELECT substr(rest, instr(rest, '</Office>') + 9), substr(rest, instr(rest, '<Office>') + 8, instr(rest, '</Office>') - instr(rest, '<Office>') - 8)
    FROM g WHERE instr(rest, '<Office>') > 0)
SELECT p.PersonGUID, pt.PatientUUID, p.FirstName, p.LastName, p.MiddleName, o.OfficeGUID AS OfficeGuid, p.Deleted
FROM Patient pt JOIN Person p ON p.PersonID = pt.PatientID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE pt.CompanyID = @CompanyId AND LOWER(o.OfficeGUID) IN (SELECT LOWER(TRIM(guid)) FROM g WHERE guid IS NOT NULL)
ORDER BY p.LastName, p.FirstName;
