-- Stand-in for the stored procedure GetCNAMBillingReportData (SQLite SQL; conventions in ../../README.md).
SELECT c.CompanyName, dev.SerialNumber AS DeviceSerial, pm.EncoreID AS ModemSerialNumber, pe.LastName AS PatientLastName, pe.FirstName AS PatientFirstName,
    pe.BirthDate AS DateOfBirth, pa.DateCreated AS SetupDate, b.BillingDate, b.CycleStart, b.CycleEnd,
    COALESCE((SELECT SUM(td.UsageHours) FROM TherapyDay td WHERE td.PatientID = b.PatientID AND td.TherapyDate BETWEEN b.CycleStart AND b.CycleEnd), 0)
        AS "ConnectedTime::float",
    (SELECT COUNT(*) FROM TherapyDay td WHERE td.PatientID = b.PatientID AND td.TherapyDate BETWEEN b.CycleStart AND b.CycleEnd AND td.UsageHours >= 3)
        AS "DayWith3OrMore::int",
    CASE WHEN (SELECT COUNT(*) FROM TherapyDay td WHERE td.PatientID = b.PatientID AND td.TherapyDate BETWEEN b.CycleStart AND b.CycleEnd
               AND td.UsageHours >= 3) >= 0.7 * (julianday(b.CycleEnd) - julianday(b.CycleStart) + 1) THEN 1 ELSE 0 END AS "Compliant?::bit",
    b.ComplianceBillingCycle, dev.DeviceModel
FROM CNAMBillingCycle b JOIN Patient pa ON pa.PatientID = b.PatientID JOIN Person pe ON pe.PersonID = pa.PatientID
JOIN Company c ON c.CompanyID = pa.CompanyID
LEFT JOIN PatientModem pm ON pm.PatientID = pa.PatientID
LEFT JOIN Prescription dev ON dev.PrescriptionID = (SELECT r.PrescriptionID FROM Prescription r WHERE r.PatientID = pa.PatientID AND r.DeviceID IS NOT NULL
                                                    ORDER BY r.StartDate DESC, r.PrescriptionID DESC LIMIT 1)
WHERE pa.CompanyID = @CompanyID
ORDER BY pe.LastName, pe.FirstName, b.CycleStart;
