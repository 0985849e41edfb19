-- Stand-in for the stored procedure GetPatientRecalculationStatusByType (SQLite SQL; conventions in ../../README.md).
-- The patient's first queue item of the type: whether there is one, whether it is locked, and (with @GetPlaceInQueue) how many
-- items are ahead of it, itself included.
SELECT (SELECT MIN(QueueID) FROM PatientRecalculationQueue WHERE PatientID = @PatientID AND RecalculationTypeID = @RecalculationTypeID) AS "@QueueID";
SELECT @QueueID IS NOT NULL AS "@IsRecalculating",
    (SELECT Locked FROM PatientRecalculationQueue WHERE QueueID = @QueueID) AS "@IsLocked",
    CASE WHEN @GetPlaceInQueue = 1 AND @QueueID IS NOT NULL
        THEN (SELECT COUNT(*) FROM PatientRecalculationQueue WHERE QueueID <= @QueueID) END AS "@PlaceInQueue";
