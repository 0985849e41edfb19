-- Stand-in for the stored procedure GetLatestVIC90Interactions (SQLite SQL; conventions in ../../README.md).
-- The VIC90 of @InteractionID and the one before it, latest first.
SELECT i.PatientID, i.InteractionID, i.InteractionTime, i.CreatedBy, v.VIC90Code, v.CompliantDays, v.Best30CompliantDays, v.AverageTherapyHoursPerDay,
    v.DaysWithUsage, v.StartDate, v.EndDate, v.Best30StartDate, v.Best30EndDate, v.ProvidedBy, v.RecordedBy, v.AverageCode, v.RangeAchieved
FROM Interaction i JOIN ComplianceVIC90 v ON v.InteractionID = i.InteractionID
WHERE i.Deleted = 0 AND i.PatientID = @PatientID
    AND (i.InteractionTime < (SELECT InteractionTime FROM Interaction WHERE InteractionID = @InteractionID)
         OR (i.InteractionTime = (SELECT InteractionTime FROM Interaction WHERE InteractionID = @InteractionID) AND i.InteractionID <= @InteractionID))
ORDER BY i.InteractionTime DESC, i.InteractionID DESC
LIMIT 2;
