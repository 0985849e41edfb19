-- Stand-in for the stored procedure GetDispensingReport (SQLite SQL; conventions in ../../README.md).
SELECT pe.LastName AS PatientLastName, pe.FirstName AS PatientFirstName, pe.MiddleName AS PatientMiddleName, pa.PatientUUID, pa.Active, pa.DateCreated,
    pa.GovernmentID, ip.Name AS PrimaryInsuranceName, o.OfficeName AS DMEOffice, cl.FirstName AS ClinicianFirstName, cl.LastName AS ClinicianLastName,
    cl.Title AS ClinicianTitle, pcp.FirstName AS PCPFirstName, pcp.LastName AS PCPLastName, pcp.Title AS PCPTitle, sl.OfficeName AS SleepLabName,
    it.Description AS RxType, r.StartDate AS RxDate, r.SerialNumber, r.UnitModeID, r.DeviceID AS "TherapyDevice::int", pm.EncoreID, r.Comment,
    CASE WHEN e.EquipmentTypeID = 1 THEN e.Description END AS Mask, CASE WHEN e.EquipmentTypeID = 2 THEN e.Description END AS Humidifier,
    CASE WHEN e.EquipmentTypeID = 3 THEN e.Description END AS Accessory
FROM Prescription r JOIN Interaction i ON i.InteractionID = r.InteractionID
JOIN Patient pa ON pa.PatientID = r.PatientID JOIN Person pe ON pe.PersonID = pa.PatientID
LEFT JOIN InteractionType it ON it.InteractionTypeID = i.InteractionTypeID
LEFT JOIN Equipment e ON e.EquipmentID = r.EquipmentID
LEFT JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN Person cl ON cl.PersonID = pa.ClinicianID
LEFT JOIN Person pcp ON pcp.PersonID = pa.PcpID
LEFT JOIN Office sl ON sl.OfficeID = pa.SleepLabID
LEFT JOIN PatientModem pm ON pm.PatientID = pa.PatientID
WHERE pa.CompanyID = @CompanyID AND i.Deleted = 0
    AND r.StartDate >= @StartTime AND r.StartDate <= @EndTime
    AND (@CurrentPrescription = 0 OR r.IsCurrent = 1)
    AND i.InteractionTypeID IN (SELECT ID FROM "@PrescriptionInteractionTypes")
    AND pe.OfficeID IN (SELECT ID FROM "@Offices")
ORDER BY pe.LastName, pe.FirstName, r.StartDate;
