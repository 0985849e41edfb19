-- Stand-in for the stored procedure GetComplianceVIC90ByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT i.PatientID, i.InteractionID, i.InteractionTime, i.CreatedBy, v.VIC90Code, v.CompliantDays, v.Best30CompliantDays, v.AverageTherapyHoursPerDay,
    v.DaysWithUsage, v.StartDate, v.EndDate, v.Best30StartDate, v.Best30EndDate, v.ProvidedBy, v.RecordedBy, v.AverageCode, v.RangeAchieved
FROM Interaction i JOIN ComplianceVIC90 v ON v.InteractionID = i.InteractionID
WHERE i.Deleted = 0 AND i.InteractionID = @InteractionID;
