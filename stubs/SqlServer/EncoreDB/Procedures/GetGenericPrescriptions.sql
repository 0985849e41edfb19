-- Stand-in for the stored procedure GetGenericPrescriptions (SQLite SQL; conventions in ../../README.md).
-- The patient's live prescriptions of every kind (only the one interaction's when @InteractionID is not 0), newest first.
SELECT i.InteractionTypeID, p.PrescriptionID, i.InteractionID, COALESCE(e.Description, d.Description) AS Description, p.SerialNumber,
    p.ExpirationDate, i.InteractionTime, p.Comments, i.CreatedBy
FROM Prescriptions p JOIN Interaction i ON i.InteractionID = p.InteractionID AND i.Deleted = 0
LEFT JOIN Equipment e ON e.EquipmentID = p.EquipmentID LEFT JOIN Device d ON d.DeviceID = p.DeviceID
WHERE i.PatientID = @PatientID AND p.Deleted = 0 AND (COALESCE(@InteractionID, 0) = 0 OR i.InteractionID = @InteractionID)
ORDER BY i.InteractionTime DESC, p.PrescriptionID DESC;
