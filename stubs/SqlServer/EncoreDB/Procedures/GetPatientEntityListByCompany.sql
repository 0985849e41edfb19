-- Stand-in for the stored procedure GetPatientEntityListByCompany (SQLite SQL; conventions in ../../README.md).
SELECT p.PersonGUID, pt.PatientUUID, p.FirstName, p.LastName, p.MiddleName, o.OfficeGUID AS OfficeGuid, p.Deleted
FROM Patient pt JOIN Person p ON p.PersonID = pt.PatientID LEFT JOIN Office o ON o.OfficeID = p.OfficeID
WHERE pt.CompanyID = @CompanyId
ORDER BY p.LastName, p.FirstName;
