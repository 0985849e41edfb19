-- Stand-in for the stored procedure GetPatientsAssignedToEquipment (SQLite SQL; conventions in ../../README.md).
SELECT DISTINCT i.PatientID, pe.LastName, pe.FirstName FROM Prescriptions p
JOIN Interaction i ON i.InteractionID = p.InteractionID AND i.Deleted = 0
JOIN Person pe ON pe.PersonID = i.PatientID
WHERE p.EquipmentID = @EquipmentID AND p.Deleted = 0
ORDER BY pe.LastName, pe.FirstName;
