-- Stand-in for the stored procedure UpdateReminderGroup (SQLite SQL; conventions in ../../README.md).
INSERT INTO ReminderGroup (CompanyID, ReminderGroupName, ApplyToNewPatients) SELECT @CompanyID, @ReminderGroupName, @ApplyToNewPatients
WHERE @ReminderGroupID IS NULL;
SELECT COALESCE(@ReminderGroupID, last_insert_rowid()) AS "@GroupID";
UPDATE ReminderGroup SET ReminderGroupName = @ReminderGroupName, ApplyToNewPatients = @ApplyToNewPatients
WHERE ReminderGroupID = @GroupID AND CompanyID = @CompanyID;
DELETE FROM ReminderTemplate WHERE ReminderGroupID = @GroupID AND ReminderTemplateID NOT IN (SELECT ReminderTemplateID FROM "@reminderTemplateInfo"
    WHERE ReminderTemplateID IS NOT NULL);
UPDATE ReminderTemplate SET OrdinalVal = (SELECT t.OrdinalVal FROM "@reminderTemplateInfo" t WHERE t.ReminderTemplateID = ReminderTemplate.ReminderTemplateID),
    TemplateText = (SELECT t.TemplateText FROM "@reminderTemplateInfo" t WHERE t.ReminderTemplateID = ReminderTemplate.ReminderTemplateID),
    DaysOffsetVal = (SELECT t.DaysOffsetVal FROM "@reminderTemplateInfo" t WHERE t.ReminderTemplateID = ReminderTemplate.ReminderTemplateID),
    DaysOffsetReferenceID = (SELECT t.DaysOffsetReferenceID FROM "@reminderTemplateInfo" t WHERE t.ReminderTemplateID = ReminderTemplate.ReminderTemplateID)
WHERE ReminderGroupID = @GroupID;
INSERT INTO ReminderTemplate (ReminderGroupID, OrdinalVal, TemplateText, DaysOffsetVal, DaysOffsetReferenceID, ReminderTemplateIdentity)
SELECT @GroupID, t.OrdinalVal, t.TemplateText, t.DaysOffsetVal, t.DaysOffsetReferenceID, t.ReminderTemplateIdentity FROM "@reminderTemplateInfo" t
WHERE COALESCE(t.ReminderTemplateID, 0) = 0;
