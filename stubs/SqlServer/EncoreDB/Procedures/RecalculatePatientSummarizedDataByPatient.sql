-- Stand-in for the stored procedure RecalculatePatientSummarizedDataByPatient (SQLite SQL; conventions in ../../README.md).
-- Compliance over the 30 days (the base days) up to the last day with usage, inactive days left out:
-- total usage, the days from the first of them to the last, and the share of days with 4 hours (14400 s) or more.
SELECT 30 AS "@BaseDaysCompliance",
    (SELECT MAX(DayStorageDate) FROM TherapyDayAggregate WHERE PatientID = @PatientID AND Usage > 0) AS "@UsageAsOfDate";
SELECT COALESCE(SUM(a.Usage), 0) AS "@TotalUsageInSeconds",
    CAST(julianday(date(@UsageAsOfDate)) - julianday(MIN(date(a.DayStorageDate))) AS INTEGER) + 1 AS "@DateRangeInclusive",
    SUM(CASE WHEN a.Usage >= 14400 THEN 1 ELSE 0 END) AS "@CompliantDays"
FROM TherapyDayAggregate a
WHERE a.PatientID = @PatientID AND date(a.DayStorageDate) > date(@UsageAsOfDate, '-' || @BaseDaysCompliance || ' days')
    AND date(a.DayStorageDate) <= date(@UsageAsOfDate)
    AND NOT EXISTS (SELECT 1 FROM PatientComplianceInactiveDays x WHERE x.PatientID = a.PatientID AND date(x.InactiveDayDate) = date(a.DayStorageDate));
SELECT CASE WHEN @DateRangeInclusive > 0 THEN 100 * @CompliantDays / MIN(@DateRangeInclusive, @BaseDaysCompliance) ELSE 0 END AS "@ComplianceQuickScore";
INSERT INTO PatientSummarizedData (PatientID, QuickScore, LastUpdatedBy) VALUES (@PatientID, @ComplianceQuickScore, @Username)
ON CONFLICT (PatientID) DO UPDATE SET QuickScore = excluded.QuickScore, LastUpdatedBy = excluded.LastUpdatedBy;
