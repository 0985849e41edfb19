-- Stand-in for the stored procedure GetPhoneInComplianceByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT i.InteractionID, i.InteractionGUID, i.InteractionTime, i.LastUpdateTime, i.PatientID, i.CreatedBy, c.TherapyStartDate, c.TotalBlowerHours,
    c.TotalSessions4Hours, c.TotalTherapyHours, c.Checksum, c.HumidifierSettings, c.TherapyHours7DayAvg, c.TherapyHours30DayAvg,
    c.Sessions4HoursIn7Days, c.Sessions4HoursIn30Days
FROM Interaction i JOIN PhoneInCompliance c ON c.InteractionID = i.InteractionID
WHERE i.PatientID = @PatientID AND i.Deleted = 0
ORDER BY i.InteractionTime DESC, i.InteractionID DESC LIMIT 1;
