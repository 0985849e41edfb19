-- Stand-in for the stored procedure GetSuspectDownloadCandidatesByTime (SQLite SQL; conventions in ../../README.md).
-- The patient's downloads whose sessions overlap the time range.
SELECT d.InteractionID FROM Download d JOIN Interaction i ON i.InteractionID = d.InteractionID AND i.Deleted = 0
WHERE i.PatientID = @PatientID AND d.FirstSessionTime <= @LastSessionTime AND COALESCE(d.LastSessionTime, d.FirstSessionTime) >= @FirstSessionTime
ORDER BY d.FirstSessionTime;
