-- Stand-in for the stored procedure GetInteractionMappingsByPatient (SQLite SQL; conventions in ../../README.md).
SELECT m.EntityID, m.MappedEntityTypeID, m.EncoreAnywhereGUID FROM ImportEntityMapping m
JOIN Interaction i ON i.InteractionGUID = m.EncoreAnywhereGUID
JOIN Person p ON p.PersonID = i.PatientID
WHERE p.PersonGUID = @PatientGuid AND m.CompanyID = @CompanyID ORDER BY m.ImportEntityMappingID;
