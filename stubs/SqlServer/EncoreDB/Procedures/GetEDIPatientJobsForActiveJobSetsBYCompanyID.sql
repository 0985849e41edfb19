-- Stand-in for the stored procedure GetEDIPatientJobsForActiveJobSetsBYCompanyID (SQLite SQL; conventions in ../../README.md).
SELECT j.EDIEntityJobID, j.EDIJobSetID, j.EntityIdentifier AS EncoreProGUID, j.EDIEntityJobStatusID, j.PatientUUID, j.FirstName, j.MiddleName,
    j.LastName, j.LastUpdate, m.EncoreAnywhereGUID
FROM EDIEntityJob j
JOIN EDIJobSet s ON s.EDIJobSetID = j.EDIJobSetID
LEFT JOIN ImportEntityMapping m ON m.CompanyID = j.CompanyID AND m.MappedEntityTypeID = j.EDIEntityTypeID AND m.EntityID = j.EntityIdentifier
WHERE s.CompanyID = @CompanyID AND s.EDIJobStatusID NOT IN (7, 8, 9, 10) ORDER BY j.EDIEntityJobID;
