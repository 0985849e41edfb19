-- Stand-in for the stored procedure InsertBasicAuditUsageEvent (SQLite SQL; conventions in ../../README.md).
INSERT INTO BasicAuditUsageLog (Username, FunctionID, CompanyID, OfficeID, UserID, PatientID, Notes, DateCreated)
VALUES (@Username, @FunctionID, @CompanyID, @OfficeID, @UserID, @PatientID, @Notes, datetime('now', 'localtime'));
SELECT last_insert_rowid() AS "@BasicAuditUsageLogID";
