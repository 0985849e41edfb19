-- Stand-in for the stored procedure SR.GetOutreachSummaryStats (SQLite SQL; conventions in ../../README.md).
-- Per week (Monday start) of outreaches created within [@StartDate, @EndDate]: outreach counts, the orders and
-- clinical notifications (types 44, 45) of that week.
SELECT CAST(strftime('%Y', w.WeekOf) AS INTEGER) AS "YearNum::int", CAST(strftime('%W', w.WeekOf) AS INTEGER) AS "WeekNum::int",
    w.WeekOf || ' 00:00:00.000' AS "WeekOf::datetime",
    (SELECT COUNT(*) FROM SROrder so WHERE so.CompanyID = @CompanyID AND so.OrderTypeID = 1
        AND date(so.OrderDate, '-' || ((CAST(strftime('%w', so.OrderDate) AS INTEGER) + 6) % 7) || ' days') = w.WeekOf) AS "NumOrders::int",
    (SELECT COUNT(*) FROM SRNotification n WHERE n.CompanyID = @CompanyID AND n.NotificationTypeID IN (44, 45)
        AND date(n.DateCreated, '-' || ((CAST(strftime('%w', n.DateCreated) AS INTEGER) + 6) % 7) || ' days') = w.WeekOf) AS "NumClinicalNotifications::int",
    w.OutreachTotal AS "OutreachTotal::int", w.OutreachAvailable AS "OutreachAvailable::int", w.OutreachContacted AS "OutreachContacted::int",
    w.OutreachConnected AS "OutreachConnected::int", w.PatientInfoChanges AS "PatientInfoChanges::int", w.NumAttempts AS "NumAttempts::int"
FROM (SELECT date(DateCreated, '-' || ((CAST(strftime('%w', DateCreated) AS INTEGER) + 6) % 7) || ' days') AS WeekOf,
        COUNT(*) AS OutreachTotal, SUM(IsActive = 1) AS OutreachAvailable, SUM(IFNULL(OutreachContactStatusID, 0) >= 1) AS OutreachContacted,
        SUM(IFNULL(OutreachContactStatusID, 0) = 2) AS OutreachConnected, SUM(IFNULL(PatientInfoChanged, 0) = 1) AS PatientInfoChanges,
        SUM(NumAttempts) AS NumAttempts
    FROM SRPatientOutreach
    WHERE CompanyID = @CompanyID AND DateCreated >= @StartDate AND DateCreated <= @EndDate
    GROUP BY 1) w
ORDER BY w.WeekOf;
