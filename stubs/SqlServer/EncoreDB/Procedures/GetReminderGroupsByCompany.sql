-- Stand-in for the stored procedure GetReminderGroupsByCompany (SQLite SQL; conventions in ../../README.md).
SELECT ReminderGroupID, ReminderGroupName, ApplyToNewPatients FROM ReminderGroup WHERE CompanyID = @CompanyID ORDER BY ReminderGroupName;
