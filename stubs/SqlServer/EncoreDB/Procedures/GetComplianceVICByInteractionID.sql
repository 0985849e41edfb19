-- Stand-in for the stored procedure GetComplianceVICByInteractionID (SQLite SQL; conventions in ../../README.md).
SELECT i.PatientID, i.InteractionID, i.InteractionTime, i.CreatedBy, v.Checkcode, v.DaysMoreThan4Hours, v.StartDateFromDevice, v.ProvidedBy, v.RecordedBy
FROM Interaction i JOIN ComplianceVIC v ON v.InteractionID = i.InteractionID
WHERE i.Deleted = 0 AND i.InteractionID = @InteractionID;
