-- Stand-in for the stored procedure GetBasicAuditUsageLogEvent (SQLite SQL; conventions in ../../README.md).
SELECT CompanyID, DateCreated, FunctionID, Notes, OfficeID, PatientID, UserID, Username
FROM BasicAuditUsageLog WHERE BasicAuditUsageLogID = @BasicAuditUsageLogID;
