-- Stand-in for the stored procedure SR.UpdateOrders (SQLite SQL; conventions in ../../README.md).
-- OrderID 0 inserts a new order (its GUID is the row's OrderIdentity when OrderGUID is empty); any other OrderID updates that order.
UPDATE SROrder SET PatientOutreachGUID = t.PatientOutreachGUID, MaskGUID = t.MaskGUID, OrderStatusID = t.OrderStatusID,
    OrderDate = COALESCE(t.OrderDate, SROrder.OrderDate), FullfilledDate = t.FullfilledDate, OrderNote = t.OrderNote, OrderTypeID = t.OrderTypeID
FROM "@OrdersInfo" t
WHERE IFNULL(t.OrderID, 0) <> 0 AND t.OrderID = SROrder.OrderID AND t.CompanyID = SROrder.CompanyID;
INSERT INTO SROrder (OrderGUID, PatientID, CompanyID, PatientOutreachGUID, MaskGUID, OrderStatusID, OrderDate, FullfilledDate, OrderNote, OrderTypeID)
SELECT CASE WHEN IFNULL(t.OrderGUID, '00000000-0000-0000-0000-000000000000') = '00000000-0000-0000-0000-000000000000' THEN t.OrderIdentity ELSE t.OrderGUID END,
    t.PatientID, t.CompanyID, t.PatientOutreachGUID, t.MaskGUID, t.OrderStatusID, t.OrderDate, t.FullfilledDate, t.OrderNote, t.OrderTypeID
FROM "@OrdersInfo" t
WHERE IFNULL(t.OrderID, 0) = 0;
