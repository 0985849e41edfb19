-- Stand-in for the stored procedure GetReminderGroupsAndTemplates (SQLite SQL; conventions in ../../README.md).
SELECT g.ReminderGroupID, g.ReminderGroupName, g.ApplyToNewPatients, t.ReminderTemplateID, t.TemplateText, t.OrdinalVal, t.DaysOffsetVal,
    t.DaysOffsetReferenceID
FROM ReminderGroup g JOIN ReminderTemplate t ON t.ReminderGroupID = g.ReminderGroupID
WHERE g.CompanyID = @CompanyID AND (@ReminderGroupID IS NULL OR g.ReminderGroupID = @ReminderGroupID)
ORDER BY g.ReminderGroupName, g.ReminderGroupID, t.OrdinalVal;
