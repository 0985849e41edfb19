-- Stand-in for the stored procedure GetMaskReplacementData (SQLite SQL; conventions in ../../README.md).
WITH mask AS (
    SELECT rx.PatientID, rx.InteractionID, rx.StartDate, e.Description AS MaskType
    FROM Prescription rx JOIN Equipment e ON e.EquipmentID = rx.EquipmentID AND e.EquipmentTypeID = 1
    WHERE rx.PrescriptionID = (SELECT r2.PrescriptionID FROM Prescription r2 JOIN Equipment e2 ON e2.EquipmentID = r2.EquipmentID AND e2.EquipmentTypeID = 1
                               WHERE r2.PatientID = rx.PatientID ORDER BY r2.StartDate DESC, r2.PrescriptionID DESC LIMIT 1))
SELECT pe.FirstName, pe.LastName, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.HomePhone, ci.Email,
    TRIM(COALESCE(cl.FirstName, '') || ' ' || COALESCE(cl.LastName, '')) AS ClinicianName, ip.Name AS InsuranceName, ip.PlanName,
    ip.MaskReplacementMonths, ip.MaskReplacementRate, m.StartDate AS "LastMaskPrescriptionDate::datetime", m.InteractionID,
    m.MaskType AS LastMaskPrescriptionMaskType,
    CAST(julianday(date(m.StartDate, '+' || ip.MaskReplacementMonths || ' months')) - julianday(date('now')) AS INTEGER) AS "DaysToExpire::int",
    pa.Active
FROM Patient pa JOIN Person pe ON pe.PersonID = pa.PatientID
JOIN mask m ON m.PatientID = pa.PatientID
JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
LEFT JOIN Person cl ON cl.PersonID = pa.ClinicianID
WHERE pa.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username)
    AND (@PatientSearchType <> 'CrossAssociatedPatients'
         OR pa.PatientID IN (SELECT up.PatientID FROM UserPatients up JOIN Users u ON u.UserID = up.UserID WHERE u.UserName = @Username))
    AND ip.MaskReplacementMonths > 0
    AND julianday(date(m.StartDate, '+' || ip.MaskReplacementMonths || ' months')) - julianday(date('now')) <= @DaysPriorToExpire
ORDER BY 18, pe.LastName;
