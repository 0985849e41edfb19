-- Stand-in for the stored procedure GetComplianceVICByPatientID (SQLite SQL; conventions in ../../README.md).
-- The patient's latest VIC.
SELECT i.PatientID, i.InteractionID, i.InteractionTime, i.CreatedBy, v.Checkcode, v.DaysMoreThan4Hours, v.StartDateFromDevice, v.ProvidedBy, v.RecordedBy
FROM Interaction i JOIN ComplianceVIC v ON v.InteractionID = i.InteractionID
WHERE i.Deleted = 0 AND i.PatientID = @PatientID
ORDER BY i.InteractionTime DESC, i.InteractionID DESC;
