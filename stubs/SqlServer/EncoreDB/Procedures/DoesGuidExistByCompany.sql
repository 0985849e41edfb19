-- Stand-in for the stored procedure DoesGuidExistByCompany (SQLite SQL; conventions in ../../README.md).
-- Each GUID the caller sends is looked up in its own table; the others stay NULL.
SELECT (SELECT COUNT(*) FROM Person WHERE PersonGUID = @PersonGuid AND CompanyID = @CompanyId) AS "@PersonGUIDExists",
    (SELECT COUNT(*) FROM Office WHERE OfficeGUID = @OfficeGuid AND CompanyID = @CompanyId) AS "@OfficeGUIDExists",
    (SELECT COUNT(*) FROM InsuranceProvider WHERE InsuranceProviderGUID = @InsuranceProviderGUID AND CompanyID = @CompanyId) AS "@InsuranceProviderGUIDExists",
    (SELECT COUNT(*) FROM Reminder WHERE ReminderGUID = @ReminderGuid AND CompanyID = @CompanyId) AS "@ReminderGUIDExists",
    (SELECT COUNT(*) FROM Notes n JOIN Patient p ON p.PatientID = n.PatientID WHERE n.NoteGUID = @NoteGuid AND p.CompanyID = @CompanyId) AS "@NoteGUIDExists",
    (SELECT COUNT(*) FROM Interaction WHERE InteractionGUID = @InteractionGuid AND CompanyID = @CompanyId) AS "@InteractionGUIDExists";
