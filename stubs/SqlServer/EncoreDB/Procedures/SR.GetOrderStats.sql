-- Stand-in for the stored procedure SR.GetOrderStats (SQLite SQL; conventions in ../../README.md).
-- Per month of the last @Months months: order counts by status (0 new, 1 pending, 2 complete, 3 cancelled, 4 patient action).
SELECT CAST(strftime('%Y', OrderDate) AS INTEGER) AS "OrderYear::int", CAST(strftime('%m', OrderDate) AS INTEGER) AS "OrderMonth::int",
    SUM(OrderStatusID = 0) AS "NewOrders::int", COUNT(*) AS "TotalOrders::int", SUM(OrderStatusID = 3) AS "CancelledOrders::int",
    SUM(OrderStatusID = 2) AS "CompleteOrders::int", SUM(OrderStatusID = 1) AS "PendingOrders::int", SUM(OrderStatusID = 4) AS "PatientActionOrders::int"
FROM SROrder
WHERE CompanyID = @CompanyID AND OrderDate >= strftime('%Y-%m-01 00:00:00.000', 'now', '-' || (@Months - 1) || ' months')
GROUP BY strftime('%Y', OrderDate), strftime('%m', OrderDate)
ORDER BY 1, 2;
