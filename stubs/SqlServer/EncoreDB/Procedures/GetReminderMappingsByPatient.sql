-- Stand-in for the stored procedure GetReminderMappingsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT m.EntityID, m.MappedEntityTypeID, m.EncoreAnywhereGUID FROM ImportEntityMapping m
JOIN Reminder r ON r.ReminderGUID = m.EncoreAnywhereGUID
JOIN Person p ON p.PersonID = r.PatientID
WHERE p.PersonGUID = @PatientGuid AND m.CompanyID = @CompanyID ORDER BY m.ImportEntityMappingID;
