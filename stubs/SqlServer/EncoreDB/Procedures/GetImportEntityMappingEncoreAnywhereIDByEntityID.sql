-- Stand-in for the stored procedure GetImportEntityMappingEncoreAnywhereIDByEntityID (SQLite SQL; conventions in ../../README.md).
-- The EncoreAnywhere entity carrying the mapped GUID: a person (patient), an interaction or a reminder.
SELECT (SELECT COALESCE((SELECT PersonID FROM Person WHERE PersonGUID = m.EncoreAnywhereGUID),
                        (SELECT InteractionID FROM Interaction WHERE InteractionGUID = m.EncoreAnywhereGUID),
                        (SELECT ReminderID FROM Reminder WHERE ReminderGUID = m.EncoreAnywhereGUID))
        FROM ImportEntityMapping m WHERE m.CompanyID = @CompanyID AND m.MappedEntityTypeID = @MappedEntityTypeID AND m.EntityID = @EntityID)
    AS "@EncoreAnywhereID";
