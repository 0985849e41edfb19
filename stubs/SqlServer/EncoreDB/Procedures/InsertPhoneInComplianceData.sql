-- Stand-in for the stored procedure InsertPhoneInComplianceData (SQLite SQL; conventions in ../../README.md).
-- Replaces the phone-in figures of an existing interaction.
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Interaction WHERE InteractionID = @InteractionID) THEN 'Interaction not found' END AS "@ERROR";
INSERT INTO PhoneInCompliance (InteractionID, CompanyID, TherapyStartDate, TotalBlowerHours, TotalSessions4Hours, TotalTherapyHours, Checksum,
    HumidifierSettings, TherapyHours7DayAvg, TherapyHours30DayAvg, Sessions4HoursIn7Days, Sessions4HoursIn30Days)
VALUES (@InteractionID, @CompanyID, @TherapyStartDate, @TotalBlowerHours, @TotalSessions4Hours, @TotalTherapyHours, @Checksum,
    @HumidifierSettings, @TherapyHours7DayAvg, @TherapyHours30DayAvg, @Sessions4HoursIn7Days, @Sessions4HoursIn30Days)
ON CONFLICT (InteractionID) DO UPDATE SET CompanyID = excluded.CompanyID, TherapyStartDate = excluded.TherapyStartDate,
    TotalBlowerHours = excluded.TotalBlowerHours, TotalSessions4Hours = excluded.TotalSessions4Hours, TotalTherapyHours = excluded.TotalTherapyHours,
    Checksum = excluded.Checksum, HumidifierSettings = excluded.HumidifierSettings, TherapyHours7DayAvg = excluded.TherapyHours7DayAvg,
    TherapyHours30DayAvg = excluded.TherapyHours30DayAvg, Sessions4HoursIn7Days = excluded.Sessions4HoursIn7Days,
    Sessions4HoursIn30Days = excluded.Sessions4HoursIn30Days;
UPDATE Interaction SET LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE InteractionID = @InteractionID;
