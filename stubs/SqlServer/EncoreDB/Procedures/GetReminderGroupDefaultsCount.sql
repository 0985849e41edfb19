-- Stand-in for the stored procedure GetReminderGroupDefaultsCount (SQLite SQL; conventions in ../../README.md).
SELECT COUNT(*) AS "@DefaultsCount" FROM ReminderGroup WHERE CompanyID = @CompanyID AND ApplyToNewPatients = 1;
