-- Stand-in for the stored procedure GetPatientsPendingComplianceCountbyJobSet (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(DISTINCT EntityIdentifier) AS "@PatientsPendingComplianceCount" FROM EDIEntityJob
WHERE CompanyID = @CompanyID AND EDIJobSetID = @EDIJobSetID AND EDIEntityJobStatusID = 3;
