-- Stand-in for the stored procedure GetPhoneInComplianceByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT i.InteractionID, i.InteractionGUID, i.InteractionTime, i.LastUpdateTime, i.PatientID, i.CreatedBy, c.TherapyStartDate, c.TotalBlowerHours,
    c.TotalSessions4Hours, c.TotalTherapyHours, c.Checksum, c.HumidifierSettings, c.TherapyHours7DayAvg, c.TherapyHours30DayAvg,
    c.Sessions4HoursIn7Days, c.Sessions4HoursIn30Days
FROM Interaction i JOIN PhoneInCompliance c ON c.InteractionID = i.InteractionID
WHERE i.InteractionID = @InteractionID AND i.Deleted = 0;
