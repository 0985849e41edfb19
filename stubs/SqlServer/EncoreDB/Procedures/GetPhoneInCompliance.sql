-- Stand-in for the stored procedure GetPhoneInCompliance (SQLite SQL; conventions in ../../README.md).
-- By interaction when @InteractionID is given, else the patient's latest phone-in.
SELECT i.PatientID, i.InteractionID, i.InteractionTime, i.CreatedBy, p.TotalTherapyHours, p.TotalSessions4Hours, p.Checksum, p.HumidifierSettings,
    p.TotalBlowerHours, p.TherapyStartDate, p.TherapyHours7DayAvg, p.TherapyHours30DayAvg, p.Sessions4HoursIn7Days, p.Sessions4HoursIn30Days
FROM Interaction i JOIN PhoneInCompliance p ON p.InteractionID = i.InteractionID
WHERE i.Deleted = 0 AND (i.InteractionID = @InteractionID OR (@InteractionID IS NULL AND i.PatientID = @PatientID))
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
