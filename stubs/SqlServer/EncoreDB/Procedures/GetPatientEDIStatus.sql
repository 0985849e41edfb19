-- Stand-in for the stored procedure GetPatientEDIStatus (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT j.EDIEntityJobStatusID FROM EDIEntityJob j WHERE j.CompanyID = @CompanyID AND j.EntityIdentifier = @PatientGUID
    ORDER BY j.LastUpdate DESC, j.EDIEntityJobID DESC LIMIT 1) AS "@EDIJobStatus";
