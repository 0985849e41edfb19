-- Stand-in for the stored procedure SR.GetPatientOutreachStats (SQLite SQL; conventions in ../../README.md).
-- Per month of the last @Months months: outreaches created, those with an outcome, and those still active.
SELECT CAST(strftime('%m', DateCreated) AS INTEGER) AS "OutreachMonth::int", CAST(strftime('%Y', DateCreated) AS INTEGER) AS "OutreachYear::int",
    COUNT(*) AS "OutreachAvailable::int", SUM(OutreachOutcomeID <> 0) AS "OutreachCompleted::int", SUM(IsActive = 1) AS "OutreachActive::int"
FROM SRPatientOutreach
WHERE CompanyID = @CompanyID AND DateCreated >= strftime('%Y-%m-01 00:00:00.000', 'now', '-' || (@Months - 1) || ' months')
GROUP BY strftime('%Y', DateCreated), strftime('%m', DateCreated)
ORDER BY 2, 1;
