-- Stand-in for the stored procedure SR.GetOrdersByCompanyIDUsingDates (SQLite SQL; conventions in ../../README.md).
-- Orders dated within [@StartDate, @EndDate]; a bound not sent is open.
SELECT p.BirthDate, p.HomePhone, p.PersonGUID, p.PatientID, p.PatientFirstName, p.PatientLastName, p.PatientMiddleName,
    p.Address1, p.Address2, p.City, p.State, p.PostalCode, p.Country, p.PatientUUID, p.OfficeName, p.PrimaryInsuranceProviderName,
    p.PrimaryInsurancePlanName, p.SetupDate, po.ClinicalNotification, po.KitRequest, po.PatientInfoChanged, so.PatientOutreachGUID,
    so.OrderDate, so.OrderID, so.OrderGUID, so.OrderNote, so.OrderStatusID, so.FullfilledDate, so.OrderTypeID, e.Description AS Mask,
    so.MaskGUID, (p.InsuranceProviderID IS NOT NULL) AS "BillableOrder::bit", p.InsuranceProviderID,
    IFNULL(se.IsObtedex, 0) AS "IsObtedex::bit", po.PhysicianAppointment
FROM SROrder so
JOIN vSRPatient p ON p.PatientID = so.PatientID
JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID AND u.Deleted = 0
    AND (u.PatientAccessFilter = 0
        OR (u.PatientAccessFilter = 1 AND p.OfficeID = (SELECT up.OfficeID FROM Person up WHERE up.PersonID = u.UserID))
        OR (u.PatientAccessFilter = 2 AND EXISTS (SELECT 1 FROM UserPatients x WHERE x.UserID = u.UserID AND x.PatientID = p.PatientID)))
LEFT JOIN SRPatientOutreach po ON po.PatientOutreachGUID = so.PatientOutreachGUID
LEFT JOIN Equipment e ON e.EquipmentGUID = so.MaskGUID
LEFT JOIN SREquipment se ON se.EquipmentID = e.EquipmentID AND se.CompanyID = so.CompanyID
WHERE so.CompanyID = @CompanyID AND CASE @SearchType WHEN 'SearchAll' THEN 1 WHEN 'Archived' THEN p.Active = 0 ELSE p.Active = 1 END
    -- new (0) and pending (1) orders only, when asked
    AND (IFNULL(@NewAndPendingOnly, 0) = 0 OR so.OrderStatusID IN (0, 1))
    AND (@StartDate IS NULL OR so.OrderDate >= @StartDate) AND (@EndDate IS NULL OR so.OrderDate <= @EndDate)
ORDER BY so.OrderDate DESC, so.OrderID DESC;
