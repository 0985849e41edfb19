-- Stand-in for the stored procedure GetEDIPatientCreationJobs (SQLite SQL; conventions in ../../README.md).
-- Hands out up to @JobCount waiting jobs and marks them started.
SELECT strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') AS "@Started";
UPDATE EDIPatientCreationJob SET StartTime = @Started
WHERE EDIPatientCreationJobID IN (SELECT EDIPatientCreationJobID FROM EDIPatientCreationJob WHERE StartTime IS NULL
    ORDER BY EDIPatientCreationJobID LIMIT @JobCount);
SELECT EDIPatientCreationJobID, EDIJobSetID, CompanyID, PatientData, UserName, CompressionTypeID FROM EDIPatientCreationJob
WHERE StartTime = @Started ORDER BY EDIPatientCreationJobID;
