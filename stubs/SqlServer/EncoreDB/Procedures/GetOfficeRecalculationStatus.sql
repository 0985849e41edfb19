-- Stand-in for the stored procedure GetOfficeRecalculationStatus (SQLite SQL; conventions in ../../README.md).
-- The office's patients (people of the office that are patients): recalculating while any is queued; percent of them not queued.
SELECT COUNT(*) AS "@Patients", SUM(EXISTS (SELECT 1 FROM PatientRecalculationQueue q WHERE q.PatientID = pa.PatientID)) AS "@Queued"
FROM Patient pa JOIN Person pe ON pe.PersonID = pa.PatientID WHERE pe.OfficeID = @OfficeID;
SELECT COALESCE(@Queued, 0) > 0 AS "@IsRecalculating",
    CASE WHEN @Patients > 0 THEN 100 * (@Patients - @Queued) / @Patients ELSE 100 END AS "@PercentComplete";
