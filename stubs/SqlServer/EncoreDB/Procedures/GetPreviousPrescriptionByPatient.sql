-- Stand-in for the stored procedure GetPreviousPrescriptionByPatient (SQLite SQL; conventions in ../../README.md).
SELECT v.SerialNumber AS "@SerialNumber", u.Mode AS "@Mode", u.Attribute AS "@Attribute" FROM vDevicePrescription v
LEFT JOIN UnitMode u ON u.UnitModeID = v.UnitModeID
WHERE v.PatientID = @PatientID AND v.CompanyID = @CompanyID ORDER BY v.InteractionTime DESC, v.PrescriptionId DESC LIMIT 1;
