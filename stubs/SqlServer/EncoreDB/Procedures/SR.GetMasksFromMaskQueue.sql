-- Stand-in for the stored procedure SR.GetMasksFromMaskQueue (SQLite SQL; conventions in ../../README.md).
SELECT q.QueueID, q.Username, q.PatientGUID, q.PrescriptionDate, q.EquipmentID, q.EquipmentDesc, q.EquipmentGUID
FROM SRMaskQueue q JOIN Person pe ON pe.PersonGUID = q.PatientGUID
WHERE pe.CompanyID = @CompanyID AND q.OrderID = @OrderID
ORDER BY q.QueueID;
