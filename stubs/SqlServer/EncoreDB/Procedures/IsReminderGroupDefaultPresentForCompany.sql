-- Stand-in for the stored procedure IsReminderGroupDefaultPresentForCompany (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM ReminderGroup WHERE CompanyID = @CompanyID AND ApplyToNewPatients = 1) AS "@DefaultReminderGroupExists";
