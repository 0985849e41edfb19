-- Stand-in for the stored procedure GetContactsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT c.PatientContactID, c.ContactDate, t.Description AS PatientContactTypeDescription, c.PatientContactTypeID, r.Description, c.ContactReasonID,
    c.Notes, i.CreatedBy, i.InteractionID, i.InteractionTime, i.PatientID
FROM PatientContact c JOIN Interaction i ON i.InteractionID = c.InteractionID
    LEFT JOIN PatientContactType t ON t.PatientContactTypeID = c.PatientContactTypeID LEFT JOIN ContactReason r ON r.ContactReasonID = c.ContactReasonID
WHERE i.PatientID = @PatientID AND i.Deleted = 0 AND (@InteractionID IS NULL OR c.InteractionID = @InteractionID)
ORDER BY c.ContactDate DESC, c.PatientContactID DESC;
